/*
 * Bit flags; Move | Ability (3) asks for both kinds of tile.
 */
using System;

namespace Evrino.MadDogs.Game.Logic.CommonUtil
{
	[Flags]
	public enum RuleShowGridTile
	{
		Move = 1,
		Ability = 2
	}
}
