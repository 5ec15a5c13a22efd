/*
 * Loads an optional demo provider from an assembly file on first use and forwards each call to it.
 * If loading or creating the provider fails, every call returns null, false or an empty list, or
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Privito.Communication;
using Privito.DeviceTree;
using Privito.Discovering;

namespace ValUE.Business
{
    public static class ValUEDemosWrapper
    {
		/// <summary>
		/// The Lazy runs this factory once, so a failed load is cached as null and not retried.
		/// </summary>
		static Lazy<IDemoProvider> _providerLazy = new Lazy<IDemoProvider>(() => 
		{
			try 
			{ 
                Assembly a = Assembly.LoadFrom("ValUE.Demos.dll");
                // Searched by full type name; the type must implement IDemoProvider and have a
                // public parameterless constructor.
                Type t = a.GetType("ValUE.Demos.DemoProvider");                
                return (IDemoProvider)Activator.CreateInstance(t); 
			}
			catch { return null; }
		});
		static IDemoProvider _provider { get { return _providerLazy.Value; } }
				
		public static IInterfaceFactory GetDemoInterfaceFactory() { return _provider?.GetDemoInterfaceFactory(); }
		public static bool IsDemoPort(string port) { return _provider?.IsDemoPort(port) ?? false; }
		public static NetworkInfo DetectNetwork(string port) { return _provider?.DetectNetwork(port); }
		public static IAPhyAppTopology GetAPhyAppTopology(string port) { return _provider?.GetAPhyAppTopology(port); }
		public static IDeviceTree GetDeviceTree(string port) { return _provider?.GetDeviceTree(port); }
		public static IEnumerable<string> GetActions(string port) { return _provider?.GetActions(port) ?? Enumerable.Empty<string>(); }
		public static void ExecuteAction(string port, string action) { _provider?.ExecuteAction(port, action); }
	}
}
