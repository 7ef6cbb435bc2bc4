/*
 * Loads a native library and builds delegates that call its exported functions by name at run
 * time. The constructor keeps the module handle. MethodGen reads the delegate type's Invoke
 * signature and emits a dynamic method that forwards every argument to the export's address
 * through a stdcall calli. It then binds that method to the delegate type. Dispose releases the
 * handle.
 */
#region Using directives

using System;
using System.Runtime.InteropServices; 
using System.Reflection.Emit;
using System.Reflection; 
using System.Threading; 

#endregion 

namespace MiraTo.Camera
{ 
	public class PInvokeMethodGen : IDisposable
	{ 
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]  
		static extern IntPtr LoadLibrary(string lpFileName); 
		[DllImport("kernel32.dll")]  
		static extern bool FreeLibrary(IntPtr hModule); 
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)] 
		static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

		private bool blnDisposed = false;
		private IntPtr ipLib = IntPtr.Zero;
		//-----------------------------------------------------
		//-----------------------------------------------------
		public PInvokeMethodGen(string libName)
		{ 
			ipLib = LoadLibrary(libName);
		} 
		//-----------------------------------------------------
		//-----------------------------------------------------
		public Delegate MethodGen(Type methodType, string methodName)
		{ 
			AppDomain 		  domain  = Thread.GetDomain();
			AssemblyName 	  name    = new AssemblyName(); 
			name.Name 		  = "MyAsm";
			AssemblyBuilder   dasm    = domain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Run); 
			ModuleBuilder 	  dmod    = dasm.DefineDynamicModule("MyMod"); 
			TypeBuilder 	  dtyp    = dmod.DefineType("MyTyp", TypeAttributes.Public );
			MethodInfo 		  invoke  = methodType.GetMethod("Invoke"); 
			ParameterInfo []  pinfo   = invoke.GetParameters(); 
			Type [] 		  paramTyp= new Type[pinfo.Length];
			for(int i=0;i<pinfo.Length;i++)
			{ 
				paramTyp[i] = pinfo[i].ParameterType; 
			} 

			MethodBuilder 	  dmth    = dtyp.DefineMethod("MyMethod", MethodAttributes.Public,invoke.ReturnType, paramTyp);
			ILGenerator 	  dgen    = dmth.GetILGenerator(); 
			// Arguments start at index 1 because argument 0 of the instance method is the
			// generated object itself.
			for(int i=1;i<=paramTyp.Length;i++)
			{ 
				dgen.Emit(OpCodes.Ldarg, i ); 
			} 
			// The export's address is looked up once, while the method is built, and is embedded
			// in the IL as a 32-bit integer constant that calli uses as the target.
			dgen.Emit(OpCodes.Ldc_I4,(int)GetProcAddress(ipLib,methodName));
			dgen.EmitCalli(OpCodes.Calli,CallingConvention.StdCall,invoke.ReturnType,paramTyp); 
			dgen.Emit(OpCodes.Ret);

			// Each MethodGen call builds a new dynamic assembly and type, so delegates never share
			// generated code.
			Type   t   = dtyp.CreateType(); 
			object o   = Activator.CreateInstance(t); 
			return Delegate.CreateDelegate(methodType,o,"MyMethod"); 
		}
		//-----------------------------------------------------
		//-----------------------------------------------------
		public void Dispose()
		{
			// The flag makes repeated Dispose calls free the library only once.
			if (!blnDisposed)
			{
 				FreeLibrary(ipLib);
 				blnDisposed = true;
			}
		}
	}
}
