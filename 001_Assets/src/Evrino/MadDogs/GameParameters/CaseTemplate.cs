/*
 * Case item template from JSON: its kind, opening time and drop slots, all required, so the slot
 * list is present once loading succeeds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class CaseTemplate : ItemBasedTemplate
    {
        private CaseTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public CaseKind Kind { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan TimeToOpen { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public IReadOnlyList<CaseDropSlot> DropSlots { get; private set; }
    }
}
