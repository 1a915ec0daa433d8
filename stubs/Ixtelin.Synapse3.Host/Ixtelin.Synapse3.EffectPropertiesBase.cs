// Stand-in for the host app's Ixtelin.Synapse3.EffectPropertiesBase: the base of every effect's settings.
using System.Linq;

namespace Ixtelin.Synapse3.EffectPropertiesBase
{
    public class EffectPropertiesBase
    {
        /// <summary>True when other is an effect of the same type with the same property values.</summary>
        public bool Compare(object other, bool strict)
        {
            if (other == null || other.GetType() != GetType())
                return false;
            return GetType().GetProperties().All(p => Equals(p.GetValue(this), p.GetValue(other)));
        }
    }
}
