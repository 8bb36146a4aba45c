/*
 * The game's exception type. The three-argument forms build a message with the class, the function
 * and the text on separate lines.
 */
using System;
using System.Reflection;

namespace CornerCrash
{
    class CornerCrashException : Exception
    {
        public CornerCrashException(string message)
            : base(message)
        {
        }

        public CornerCrashException(object classname, MethodBase func, string message)
            : base("class : " + classname.GetType().ToString() + "\nfunction : " + func.Name + "\n" + message)
        {
        }

        public CornerCrashException(string classname, MethodBase func, string message)
            : base("class : " + classname + "\nfunction : " + func.Name + "\n" + message)
        {
        }
    }
}
