// Stands in for Paint.NET's API (the host program, which no registry serves):
// the config dialog's description, a control per property with the values,
// control type and value display names that the plug-in sets.
using System.Collections.Generic;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.IndirectUI
{
    public enum ControlInfoPropertyNames
    {
        DisplayName,
        Description,
        Multiline,
        WindowTitle,
        SliderSmallChange,
        SliderLargeChange,
        UpDownIncrement,
        SliderSmallChangeX,
        SliderLargeChangeX,
        UpDownIncrementX,
        SliderSmallChangeY,
        SliderLargeChangeY,
        UpDownIncrementY,
        StaticImageUnderlay
    }

    /// <summary>
    /// Only TextBox exists in this stub; Paint.NET's PropertyControlType has many more kinds, such
    /// as sliders, check boxes and drop-downs.
    /// </summary>
    public enum PropertyControlType
    {
        TextBox
    }

    public class PropertyControlInfo
    {
        public PropertyControlInfo(Property property)
        {
            Property = property;
            ControlValues = new Dictionary<ControlInfoPropertyNames, object>();
            ControlValues[ControlInfoPropertyNames.DisplayName] = property.Name;
            ValueDisplayNames = new Dictionary<object, string>();
        }

        public Property Property { get; }

        // null: the host's default control for the property.
        public PropertyControlType? ControlType { get; set; }

        public Dictionary<ControlInfoPropertyNames, object> ControlValues { get; }

        public Dictionary<object, string> ValueDisplayNames { get; }

        public void SetValueDisplayName(object value, string displayName)
        {
            ValueDisplayNames[value] = displayName;
        }
    }

    public class ControlInfo
    {
        private readonly List<PropertyControlInfo> controls = new List<PropertyControlInfo>();

        public ControlInfo(PropertyCollection props)
        {
            foreach (Property property in props)
            {
                controls.Add(new PropertyControlInfo(property));
            }
        }

        public PropertyControlInfo FindControlForPropertyName(object propertyName)
        {
            return controls.Find(c => c.Property.Name == propertyName.ToString());
        }

        public void SetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlPropertyName, object value)
        {
            FindControlForPropertyName(propertyName).ControlValues[controlPropertyName] = value;
        }

        public void SetPropertyControlType(object propertyName, PropertyControlType controlType)
        {
            FindControlForPropertyName(propertyName).ControlType = controlType;
        }
    }
}
