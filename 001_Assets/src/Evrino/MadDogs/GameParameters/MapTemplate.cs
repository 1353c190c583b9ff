/*
 * Turns a map's rows of cell characters into a grid of CellState values. The JSON rows are kept as
 * strings. Bind, which runs after the object is populated, maps each character through
 * GameData.CellLegend into a jagged array indexed [y][x] and records Width and Height. GetCell
 * reads that grid and treats any coordinate outside it as Unused.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class MapTemplate : IGameDataPart
    {
        [JsonProperty("Cells", Required = Required.Always)]
        private List<string> rows;

        private CellState[][] cells;

        private MapTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty]
        public IReadOnlyList<MapZone> Zones { get; private set; } = new MapZone[0];

        public int Width { get; private set; }

        public int Height { get; private set; }

        public CellState GetCell(int x, int y)
        {
            // Before Bind, Width and Height are zero, so every call returns Unused. With a 3 by 2
            // map, GetCell(3, 0) and GetCell(-1, 1) are both Unused.
            return x < 0 || y < 0 || x >= this.Width || y >= this.Height ? CellState.Unused : this.cells[y][x];
        }

        public override string ToString()
        {
            return this.Id;
        }

        void IGameDataPart.Bind(GameData gameData)
        {
            var legend = gameData.CellLegend;
            this.Height = this.rows.Count;
            // Width comes from the first row, and an empty row list gives a 0 by 0 map.
            this.Width = this.Height == 0 ? 0 : this.rows[0].Length;
            this.cells = new CellState[this.Height][];
            for (var y = 0; y < this.Height; y++)
            {
                // Every row must match the first row's length; rows of 4, 4 and 3 characters fail
                // at row 2.
                if (this.rows[y].Length != this.Width)
                {
                    throw new InvalidDataException("Map '" + this.Id + "': row " + y + " is not " + this.Width + " cells long.");
                }

                this.cells[y] = new CellState[this.Width];
                for (var x = 0; x < this.Width; x++)
                {
                    CellState state;
                    // Every character needs a legend entry; there is no fallback state.
                    if (!legend.TryGetValue(this.rows[y][x], out state))
                    {
                        throw new InvalidDataException("Map '" + this.Id + "': no cell state for '" + this.rows[y][x] + "'.");
                    }

                    this.cells[y][x] = state;
                }
            }
        }
    }
}
