/*
 * Turns a configuration interface into a working object that reads and writes a dictionary. Create
 * looks up or generates, under one lock, a dynamic subclass of PluginConfig per interface, then
 * builds it around the caller's table. Build emits explicit implementations of every property of
 * the interface and of its base interfaces. Generated getters call GetValue with the property's
 * name and type and unbox the result; setters call SetValue. The dynamic module is made once and
 * then shared by all later builds.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;

namespace Minonex.WVH.ServicePlugin
{
	/// <summary>
	/// The object GetMapper hands back: it implements a configuration interface (IPluginConfig)
	/// over a table (map), each property reading and writing the entry of its own name. An entry
	/// that is missing reads as the property's Default attribute, else as the type's empty value;
	/// a value stored as another type (e.g. text) is converted to the property's type.
	/// </summary>
	public class PluginConfig : IPluginConfig
	{
		/// <summary>
		/// Holds the caller's table itself, so generated setters write straight into it.
		/// </summary>
		public IDictionary map;

		protected PluginConfig(IDictionary map)
		{
			this.map = map;
		}

		/// <summary>
		/// Maps each configuration interface to its generated type; only read and filled inside the
		/// lock in Create, which also covers Build's first creation of module.
		/// </summary>
		private static readonly Hashtable types = new Hashtable();
		private static ModuleBuilder module;

		/// <summary>A view of the table through the configuration interface.</summary>
		public static IPluginConfig Create(IDictionary map, Type configInterface)
		{
			Type t;
			lock (types)
			{
				t = (Type)types[configInterface];
				if (t == null)
				{
					t = Build(configInterface);
					types[configInterface] = t;
				}
			}
			// Finds the generated public constructor that takes the table and forwards it to the
			// protected one above.
			return (IPluginConfig)Activator.CreateInstance(t, new object[] { map });
		}

		protected object GetValue(string name, Type type)
		{
			object value = map[name];
			if (value == null)
			{
				DefaultAttribute def = FindDefault(name);
				value = def != null ? def.Value : null;
			}
			// Value types get their empty value (0, false) because the generated getter's
			// Unbox_Any cannot take null for them.
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum)
				return Enum.Parse(type, value.ToString(), true);
			// Example: an int property whose table entry is the text "8080" is not an int, not an
			// enum, and converts here to 8080 without regard to the current culture.
			return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		protected void SetValue(string name, object value)
		{
			map[name] = value;
		}

		private DefaultAttribute FindDefault(string name)
		{
			// Searches the generated type's interfaces, base interfaces included; the first
			// property of that name with a Default attribute wins.
			foreach (Type i in GetType().GetInterfaces())
			{
				PropertyInfo p = i.GetProperty(name);
				if (p != null)
				{
					object[] a = p.GetCustomAttributes(typeof(DefaultAttribute), true);
					if (a.Length > 0)
						return (DefaultAttribute)a[0];
				}
			}
			return null;
		}

		private static Type Build(Type configInterface)
		{
			if (module == null)
			{
				AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Minonex.PluginConfigs"), AssemblyBuilderAccess.Run);
				module = ab.DefineDynamicModule("Minonex.PluginConfigs");
			}
			// Example: interface A.B+C becomes type PluginConfig_A_B_C; the cache keeps each
			// interface from being defined twice.
			TypeBuilder tb = module.DefineType("PluginConfig_" + configInterface.FullName.Replace('.', '_').Replace('+', '_'),
				TypeAttributes.Public | TypeAttributes.Class, typeof(PluginConfig), new Type[] { configInterface });

			ConstructorBuilder ctor = tb.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new Type[] { typeof(IDictionary) });
			ILGenerator il = ctor.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldarg_1);
			il.Emit(OpCodes.Call, typeof(PluginConfig).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(IDictionary) }, null));
			il.Emit(OpCodes.Ret);

			MethodInfo get = typeof(PluginConfig).GetMethod("GetValue", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo set = typeof(PluginConfig).GetMethod("SetValue", BindingFlags.Instance | BindingFlags.NonPublic);
			MethodInfo typeOf = typeof(Type).GetMethod("GetTypeFromHandle");
			MethodAttributes attrs = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot | MethodAttributes.SpecialName;

			ArrayList all = new ArrayList();
			all.Add(configInterface);
			all.AddRange(configInterface.GetInterfaces());
			foreach (Type i in all)
			{
				foreach (PropertyInfo p in i.GetProperties())
				{
					string prefix = i.FullName + ".";
					// Prefixing with the interface's full name makes these explicit
					// implementations, so equal property names in two interfaces do not clash.
					PropertyBuilder pb = tb.DefineProperty(prefix + p.Name, PropertyAttributes.None, p.PropertyType, null);
					if (p.CanRead)
					{
						MethodBuilder mb = tb.DefineMethod(prefix + "get_" + p.Name, attrs, p.PropertyType, Type.EmptyTypes);
						il = mb.GetILGenerator();
						il.Emit(OpCodes.Ldarg_0);
						il.Emit(OpCodes.Ldstr, p.Name);
						// Ldtoken followed by GetTypeFromHandle pushes the property's Type object
						// as GetValue's second argument.
						il.Emit(OpCodes.Ldtoken, p.PropertyType);
						il.Emit(OpCodes.Call, typeOf);
						il.Emit(OpCodes.Call, get);
						il.Emit(OpCodes.Unbox_Any, p.PropertyType);
						il.Emit(OpCodes.Ret);
						pb.SetGetMethod(mb);
						tb.DefineMethodOverride(mb, p.GetGetMethod());
					}
					if (p.CanWrite)
					{
						MethodBuilder mb = tb.DefineMethod(prefix + "set_" + p.Name, attrs, typeof(void), new Type[] { p.PropertyType });
						il = mb.GetILGenerator();
						il.Emit(OpCodes.Ldarg_0);
						il.Emit(OpCodes.Ldstr, p.Name);
						il.Emit(OpCodes.Ldarg_1);
						// SetValue takes object, so value types must be boxed first.
						if (p.PropertyType.IsValueType)
							il.Emit(OpCodes.Box, p.PropertyType);
						il.Emit(OpCodes.Call, set);
						il.Emit(OpCodes.Ret);
						pb.SetSetMethod(mb);
						tb.DefineMethodOverride(mb, p.GetSetMethod());
					}
				}
			}
			return tb.CreateType();
		}
	}
}
