/*
 * Wraps a public static method so that it can run as a macro item. The constructor checks the
 * method and each of its parameters, then stores the parameter types in declaration order.
 * ItemType gives the method's return type, and Execute calls the method with no target instance.
 */
using System;
using System.Reflection;

namespace Neurotec.Biometrics.VeriFingerDemo
{
    public class MacroFunction : MacroItem
    {
        private MethodInfo methodInfo;
        private Type[] parameterTypes;

        public MacroFunction(string name, MethodInfo methodInfo)
            : base(name)
        {
            if (methodInfo == null) throw new ArgumentNullException("methodInfo");
            // Only a public, static, fully closed method passes, because Execute calls it through
            // reflection without an instance or type arguments.
            if (!methodInfo.IsStatic || methodInfo.IsConstructor ||
                !methodInfo.IsPublic || methodInfo.IsGenericMethodDefinition ||
                methodInfo.ContainsGenericParameters ||
                methodInfo.ReturnType == null)
            {
                throw new ArgumentException("Method info must represent public static non-generic method with non-generic parameters and return value", "methodInfo");
            }
            ParameterInfo[] pi = methodInfo.GetParameters();
            parameterTypes = new Type[pi.Length];
            int index = 0;
            foreach (ParameterInfo p in pi)
            {
                // Rejecting ref, out and optional parameters means every argument is a plain
                // input, so the stored type list fully describes what Execute must be given.
                if (p.ParameterType.IsByRef || p.IsOut || p.IsRetval || p.IsOptional)
                {
                    throw new ArgumentException("Method info must represent method with by-value passed, in-only non-optional parameters", "methodInfo");
                }
                parameterTypes[index++] = p.ParameterType;
            }
            this.methodInfo = methodInfo;
        }

        public override Type ItemType
        {
            get { return methodInfo.ReturnType; }
        }

        public override Type[] GetParameterTypes()
        {
            // The stored array itself is returned, so a caller that changes its elements changes
            // this item's parameter list.
            return parameterTypes;
        }

        public override object Execute(object[] parameters)
        {
            // Argument count and types are not checked here; reflection raises its own errors, and
            // wraps anything the method throws in TargetInvocationException.
            return methodInfo.Invoke(null, parameters);
        }
    }
}
