/*
 * Marker attribute with no data, allowed on classes, fields and properties.
 */
using System;

namespace CalvoMex.Data
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class SavedSettingAttribute : Attribute
    {
        public SavedSettingAttribute()
        {
        }
    }
}
