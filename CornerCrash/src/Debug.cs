/*
 * Prints an object's runtime type name, a method name and a message to the console, optionally
 * with a parent object's type; the private logenable flag gates both overloads and nothing here
 * clears it.
 */
using System;
using System.Reflection;

namespace CornerCrash
{
	class Debug
	{
		private static bool logenable = true;

		public static void LOGPRINT(object classname,MethodBase func,string message)
		{
			if ( !logenable ) return;

			Console.WriteLine("class : "+classname.GetType().ToString()+"\nfunction : "+func.Name + "\n" + message );
		}
		public static void LOGPRINT(object parentclass, object classname,string func,string message)
		{
			if ( !logenable ) return;

			Console.WriteLine("parentclass : "+parentclass.GetType().ToString()+ " class : "+classname.GetType().ToString()+"\nfunction : "+func  + "\n" + message );
		}


	}
}
