/*
 * Bundles an ability, its template and the owning entity for use-cost and targeting checks; the
 * template and owner are required, while the ability may be null.
 */
using System;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.GameParameters
{
    public class AbilityContext
    {
        public AbilityContext(Ability ability, AbilityTemplate template, EntityInfo owner)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.Ability = ability;
            this.Template = template;
            this.Owner = owner;
        }

        public Ability Ability { get; private set; }

        public AbilityTemplate Template { get; private set; }

        public EntityInfo Owner { get; private set; }

        internal double OwnerActionPoints
        {
            // An owner without Activity counts as having zero action points, so any positive use
            // cost fails for it.
            get { return this.Owner.Activity == null ? 0 : this.Owner.Activity.ActionPoints; }
        }
    }
}
