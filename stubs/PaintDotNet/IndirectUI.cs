// A stand-in for the image editor's plug-in API: the settings dialog's description, kept so that a host can read it back.
using System.Collections.Generic;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.IndirectUI
{
    public enum ControlInfoPropertyNames
    {
        DisplayName,
        WindowTitle
    }

    public class PropertyControlInfo
    {
        public PropertyControlInfo(Property property)
        {
            ControlProperties[ControlInfoPropertyNames.DisplayName] = property.Name;
        }

        public Dictionary<object, object> ControlProperties { get; } = new Dictionary<object, object>();

        public Dictionary<object, string> ValueDisplayNames { get; } = new Dictionary<object, string>();

        public void SetValueDisplayName(object value, string displayName)
        {
            ValueDisplayNames[value] = displayName;
        }
    }

    public class ControlInfo
    {
        private readonly Dictionary<string, PropertyControlInfo> controls = new Dictionary<string, PropertyControlInfo>();

        public ControlInfo(PropertyCollection props)
        {
            foreach (Property property in props)
            {
                controls[property.Name] = new PropertyControlInfo(property);
            }
        }

        public PropertyControlInfo FindControlForPropertyName(object propertyName)
        {
            return controls[propertyName.ToString()];
        }

        public void SetPropertyControlValue(object propertyName, object controlPropertyName, object value)
        {
            FindControlForPropertyName(propertyName).ControlProperties[controlPropertyName] = value;
        }
    }
}
