/*
 * An ItemBasedTemplate with no members of its own; the private constructor keeps ordinary code
 * from creating one.
 */
namespace Evrino.MadDogs.GameParameters
{
    public class TalentTemplate : ItemBasedTemplate
    {
        private TalentTemplate()
        {
        }
    }
}
