/*
 * Abstract base for named macro entries. The constructor checks and stores the name, and
 * subclasses supply the result type, the parameter types and how the item runs.
 */
using System;

namespace Neurotec.Biometrics.VeriFingerDemo
{
    public abstract class MacroItem
    {
        private string name;

        public abstract Type ItemType { get; }

        public abstract Type[] GetParameterTypes();

        public abstract object Execute(object[] parameters);

        public MacroItem(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            // Trimming comes before the checks, so " x1 " is stored as "x1", and a name made only
            // of whitespace becomes empty and is rejected.
            name = name.Trim();
            if (name == string.Empty) throw new ArgumentException("Name can not be empty string", "name");

            int i = 0;
            foreach (char ch in name)
            {
                // Only a leading digit is rejected: "2a" fails while "_2a" and "a2" pass, and
                // char.IsLetterOrDigit also accepts non-ASCII letters.
                if ((!char.IsLetterOrDigit(ch) && ch != '_') || (char.IsDigit(ch) && i == 0))
                {
                    throw new ArgumentException("Name must contain only letters, digits and underscore character. First character must not be a digit", "name:");
                }
                i++;
            }
            // The comparison is case-sensitive, so "True" or "NULL" is accepted.
            if (name == "true" || name == "false" || name == "null") throw new ArgumentException("Name can not be \"true\", \"false\" or \"null\"", "name");
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }
}
