// A stand-in for the image editor's plug-in API: the property system that the effect's settings are made of.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PaintDotNet.PropertySystem
{
    /// <summary>
    /// Property can be constructed directly in this stub, while the editor's Property class is
    /// abstract.
    /// </summary>
    public class Property
    {
        private object value;

        public Property(object name, object defaultValue)
        {
            Name = name.ToString();
            DefaultValue = defaultValue;
            value = defaultValue;
        }

        public string Name { get; }

        public object DefaultValue { get; }

        public object Value
        {
            get { return value; }
            set
            {
                if (!IsValid(value))
                {
                    throw new ArgumentOutOfRangeException(Name, value, "not an allowed value of " + Name);
                }
                this.value = value;
            }
        }

        protected virtual bool IsValid(object newValue)
        {
            return true;
        }
    }

    public class Int32Property : Property
    {
        public Int32Property(object name, int defaultValue, int minValue, int maxValue)
            : base(name, defaultValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public int MinValue { get; }

        public int MaxValue { get; }

        public new int Value
        {
            get { return (int)base.Value; }
            set { base.Value = value; }
        }

        protected override bool IsValid(object newValue)
        {
            return newValue is int v && v >= MinValue && v <= MaxValue;
        }
    }

    public class StaticListChoiceProperty : Property
    {
        public StaticListChoiceProperty(object name, object[] valueChoices, int defaultChoiceIndex)
            : base(name, valueChoices[defaultChoiceIndex])
        {
            ValueChoices = valueChoices;
        }

        public object[] ValueChoices { get; }

        /// <summary>
        /// sortAlphabetically is ignored in this stub, so the choices stay in the enum's value
        /// order; the editor's version sorts them by name when it is true.
        /// </summary>
        public static StaticListChoiceProperty CreateForEnum<TEnum>(object name, TEnum defaultValue, bool sortAlphabetically)
        {
            object[] valueChoices = Enum.GetValues(typeof(TEnum)).Cast<object>().ToArray();
            return new StaticListChoiceProperty(name, valueChoices, Array.IndexOf(valueChoices, defaultValue));
        }

        protected override bool IsValid(object newValue)
        {
            return Array.IndexOf(ValueChoices, newValue) >= 0;
        }
    }

    public class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> properties;

        public PropertyCollection(IEnumerable<Property> properties)
        {
            this.properties = properties.ToList();
        }

        public Property this[object propertyName]
        {
            get
            {
                Property property = properties.Find(p => p.Name == propertyName.ToString());
                if (property == null)
                {
                    throw new KeyNotFoundException("no property named " + propertyName);
                }
                return property;
            }
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
