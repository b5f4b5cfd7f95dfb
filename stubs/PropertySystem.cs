// Stands in for Paint.NET's API (the host program, which no registry serves):
// properties keep their defaults and refuse values outside what the plug-in declares.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PaintDotNet.PropertySystem
{
    public abstract class Property
    {
        private object value;

        protected Property(object name, object defaultValue)
        {
            Name = name.ToString();
            value = defaultValue;
        }

        public string Name { get; }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                if (!Accepts(value))
                {
                    throw new ArgumentOutOfRangeException(Name, value, "The value is outside what the property accepts.");
                }
                this.value = value;
            }
        }

        protected abstract bool Accepts(object value);
    }

    public abstract class Property<T> : Property
    {
        protected Property(object name, T defaultValue) : base(name, defaultValue)
        {
        }

        public new T Value
        {
            get
            {
                return (T)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }
    }

    public class StringProperty : Property<string>
    {
        private readonly int maxLength;

        public StringProperty(object name, string defaultValue, int maxLength) : base(name, defaultValue)
        {
            this.maxLength = maxLength;
        }

        protected override bool Accepts(object value)
        {
            return value is string text && text.Length <= maxLength;
        }
    }

    public class BooleanProperty : Property<bool>
    {
        public BooleanProperty(object name, bool defaultValue) : base(name, defaultValue)
        {
        }

        protected override bool Accepts(object value)
        {
            return value is bool;
        }
    }

    public class ScalarProperty<T> : Property<T> where T : IComparable<T>
    {
        private readonly T minValue;
        private readonly T maxValue;

        public ScalarProperty(object name, T defaultValue, T minValue, T maxValue) : base(name, defaultValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        protected override bool Accepts(object value)
        {
            return value is T scalar && scalar.CompareTo(minValue) >= 0 && scalar.CompareTo(maxValue) <= 0;
        }
    }

    public class Int32Property : ScalarProperty<int>
    {
        public Int32Property(object name, int defaultValue, int minValue, int maxValue) : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public class DoubleProperty : ScalarProperty<double>
    {
        public DoubleProperty(object name, double defaultValue, double minValue, double maxValue) : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public class DoubleVectorProperty : Property<Pair<double, double>>
    {
        private readonly Pair<double, double> minValue;
        private readonly Pair<double, double> maxValue;

        public DoubleVectorProperty(object name, Pair<double, double> defaultValue, Pair<double, double> minValue, Pair<double, double> maxValue) : base(name, defaultValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        protected override bool Accepts(object value)
        {
            return value is Pair<double, double> pair && pair.First >= minValue.First && pair.First <= maxValue.First && pair.Second >= minValue.Second && pair.Second <= maxValue.Second;
        }
    }

    public class StaticListChoiceProperty : Property<object>
    {
        private readonly object[] valueChoices;

        /// <summary>
        /// readOnly is ignored in this stub, so Value can still be set to any choice; in Paint.NET
        /// a read-only property refuses new values.
        /// </summary>
        public StaticListChoiceProperty(object name, object[] valueChoices, int defaultChoiceIndex, bool readOnly) : base(name, valueChoices[defaultChoiceIndex])
        {
            this.valueChoices = valueChoices;
        }

        protected override bool Accepts(object value)
        {
            return Array.IndexOf(valueChoices, value) >= 0;
        }
    }

    public class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> properties;

        public PropertyCollection(IEnumerable<Property> properties)
        {
            this.properties = new List<Property>(properties);
        }

        public Property this[object propertyName]
        {
            get
            {
                Property property = properties.Find(p => p.Name == propertyName.ToString());
                if (property == null)
                {
                    throw new KeyNotFoundException("There is no property " + propertyName + ".");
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
