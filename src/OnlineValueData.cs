/*
 * Defines three ways to present a value as text, a value object and a forced flag: empty, error
 * and online value. Empty and error forms always return a null Value and a false Forced. The
 * online form keeps the raw value and formats it as a recipe literal on each Text read.
 */
using PELTELOR.ElreVia.Core.LanguageModel;
using System;

namespace PELTELOR.ElreVia.RecipeManEditor
{
    internal abstract class ValueData
    {
        public abstract string Text { get; }
        public abstract object Value { get; }
        public abstract bool Forced { get; }
    }

    internal class EmptyValueData : ValueData
    {
        public EmptyValueData()
        { }

        public override string Text
        {
            get { return string.Empty; }
        }

        public override object Value
        {
            get { return (null); }
        }

        public override bool Forced
        {
            get { return (false); }
        }
    }

    /// <summary>
    /// Wraps an error message for display. A null message is rejected in the constructor.
    /// </summary>
    internal class ErrorValueData : ValueData
    {
        private string _stError;

        public ErrorValueData(string stError)
        {
            if (stError == null)
            {
                throw new ArgumentNullException("stError");
            }

            _stError = stError;
        }

        public override bool Forced
        {
            get { return (false); }
        }

        public override string Text
        {
            get
            {
                // Wraps the message in angle brackets, for example "no connection" becomes "<no
                // connection>".
                return (string.Format("<{0}>", _stError));
            }
        }

        public override object Value
        {
            get { return (null); }
        }
    }

    internal class OnlineValueData : ValueData
    {
        private object _value;
        private bool _bForced;
        private IConverterToIEC _converter;
        private TypeClass _typeClass;

        /// <summary>
        /// Only the converter is checked for null. A null value is accepted and shown as an empty
        /// Text.
        /// </summary>
        public OnlineValueData(object value, TypeClass tc, bool bForced, IConverterToIEC converter)
        {
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }

            _value = value;
            _typeClass = tc;
            _bForced = bForced;
            _converter = converter;
        }

        public override string Text
        {
            get
            {
                // Every exception from the conversion, including one raised while getting
                // RecipeUtilities, is caught, so reading Text never throws.
                try
                {
                    // Returns early so that a null value is never passed to the converter.
                    if (_value == null)
                    {
                        return (string.Empty);
                    }

                    return (APEnvironment.RecipeUtilities.ConvertToRecipeLiteral(_value, _typeClass, _converter, false));
                }
                catch (Exception e)
                {
                    // Shows only the exception message, with no angle brackets, so it looks
                    // different from ErrorValueData text.
                    return (string.Format("{0}", e.Message));
                }
            }
        }

        public override object Value
        {
            get { return (_value); }
        }

        public override bool Forced
        {
            get { return (_bForced); }
        }

    }
}
