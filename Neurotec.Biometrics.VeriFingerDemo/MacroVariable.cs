/*
 * A named, typed value that takes no parameters. The Value setter only accepts objects of exactly
 * the declared type, or null. Execute returns the stored value and fails for an unset value type.
 */
using System;

namespace Neurotec.Biometrics.VeriFingerDemo
{
    public class MacroVariable : MacroItem
    {
        private Type type;
        private object value;

        public MacroVariable(string name, Type type)
            : base(name)
        {
            if (type == null) throw new ArgumentNullException("type");

            this.type = type;
            // Starts unset, so Execute throws for value-type variables until Value is assigned.
            value = null;
        }

        public object Value
        {
            get { return value; }
            set
            {
                // The runtime type must match exactly, so a subclass instance, or a boxed int for
                // a long variable, is rejected, while null is always accepted.
                if (value != null && value.GetType() != type) throw new ArgumentException("Value is of wrong type");
                this.value = value;
            }
        }

        public override Type ItemType
        {
            get { return type; }
        }

        public override Type[] GetParameterTypes()
        {
            return Type.EmptyTypes;
        }

        public override object Execute(object[] parameters)
        {
            if (parameters == null) throw new ArgumentNullException();
            if (parameters.Length != 0) throw new ArgumentException("Variable do not take any parameters");
            // An unset reference-type variable just yields null, but a value type has no valid
            // null result, so it raises MacroException with index -1.
            if (value == null && (type.IsValueType)) throw new MacroException("Variable value is not set", -1);
            return value;
        }
    }
}
