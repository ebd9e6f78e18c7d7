using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Vallerio.DataSlave.DotNetScript
{
	/// <summary>
	/// The language a script is written in, by name: "C#" or "VB.Net".
	/// </summary>
	public class ScriptLanguage
	{
		private string _name = "C#";

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
	}

	/// <summary>
	/// User code compiled in memory with CodeDom and run through a public static entry point
	/// named "Namespace.Class.method".
	/// </summary>
	public class Script
	{
		// Assemblies every script may use, besides the ones it names: the steps hand it DataSets.
		private static readonly string[] _defaultReferences = { "System.dll", "System.Data.dll", "System.Xml.dll" };

		private ScriptLanguage _language = new ScriptLanguage();
		private bool _suppressWarnings;
		private List<string> _references = new List<string>();
		private List<string> _sourceFiles = new List<string>();
		private string _sourceCode = string.Empty;
		private string _entryPoint = string.Empty;
		private Assembly _assembly;
		private object[] _arguments = new object[0];
		private object _returnValue;

		public ScriptLanguage Language { get { return _language; } }
		public bool SuppressWarnings { get { return _suppressWarnings; } set { _suppressWarnings = value; } }
		public List<string> References { get { return _references; } }
		public List<string> SourceFiles { get { return _sourceFiles; } }
		public string SourceCode { get { return _sourceCode; } set { _sourceCode = value ?? string.Empty; } }
		public string EntryPoint { get { return _entryPoint; } set { _entryPoint = value ?? string.Empty; } }
		public object[] Arguments { get { return _arguments; } set { _arguments = value; } }
		public object ReturnValue { get { return _returnValue; } }

		/// <summary>
		/// True when the last Compile produced an assembly (it may still have reported warnings).
		/// </summary>
		public bool AssemblyGenerated { get { return _assembly != null; } }

		/// <summary>
		/// Compiles the embedded source, or else the source files. Throws ScriptCompilationException
		/// listing the errors and, unless suppressed, the warnings; a language without a compiler
		/// here (VB.Net) is reported the same way.
		/// </summary>
		public void Compile()
		{
			_assembly = null;
			List<string> errors = new List<string>();
			CompilerResults results = null;
			try
			{
				CodeDomProvider provider = CodeDomProvider.CreateProvider(_language.Name == "VB.Net" ? "VisualBasic" : "CSharp");
				CompilerParameters parameters = new CompilerParameters(_defaultReferences);
				foreach (string reference in _references)
				{
					if (!parameters.ReferencedAssemblies.Contains(reference))
						parameters.ReferencedAssemblies.Add(reference);
				}
				parameters.GenerateInMemory = true;
				results = _sourceCode != string.Empty
					? provider.CompileAssemblyFromSource(parameters, _sourceCode)
					: provider.CompileAssemblyFromFile(parameters, _sourceFiles.ToArray());
			}
			catch (Exception ex)
			{
				errors.Add("Error||No " + _language.Name + " compiler is available: " + ex.Message + "|||");
			}
			if (results != null)
			{
				foreach (CompilerError error in results.Errors)
				{
					if (!error.IsWarning || !_suppressWarnings)
						errors.Add(string.Join("|", error.IsWarning ? "Warning" : "Error", error.ErrorNumber, error.ErrorText, error.FileName, error.Line.ToString(), error.Column.ToString()));
				}
				if (!results.Errors.HasErrors)
					_assembly = results.CompiledAssembly;
			}
			if (errors.Count > 0)
				throw new ScriptCompilationException(_assembly != null ? "Source Code compiled with warnings." : "Source Code failed to compile.", errors.ToArray());
		}

		/// <summary>
		/// The "Namespace.Class.method" names of the public static methods with the given return
		/// type ("" for none) and parameter types, each named as Type.Name or Type.FullName.
		/// </summary>
		public string[] FindEntryPoints(string returnType, string[] parameterTypes)
		{
			List<string> found = new List<string>();
			foreach (Type type in _assembly.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] parameters = method.GetParameters();
					bool match = !method.IsSpecialName && IsType(method.ReturnType, returnType == string.Empty ? "Void" : returnType) && parameters.Length == parameterTypes.Length;
					for (int index = 0; match && index < parameters.Length; index++)
						match = IsType(parameters[index].ParameterType, parameterTypes[index]);
					if (match)
						found.Add(type.FullName + "." + method.Name);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// True when the script has a public static property of that name and type (type names
		/// compare without case, so "object" and "Object" agree) that can be read and, unless
		/// readOnly is allowed, written.
		/// </summary>
		public bool FindProperty(string name, string typeName, bool readOnly)
		{
			PropertyInfo property = GetProperty(name);
			return property != null && IsType(property.PropertyType, typeName) && property.CanRead && (readOnly || property.CanWrite);
		}

		public object PropertyGet(string name)
		{
			return GetProperty(name).GetValue(null, null);
		}

		public void PropertySet(string name, object value)
		{
			GetProperty(name).SetValue(null, value, null);
		}

		/// <summary>
		/// Runs the entry point with Arguments and keeps its result in ReturnValue; an exception
		/// of the script comes out as a ScriptExecutionException.
		/// </summary>
		public void Execute()
		{
			Type type = EntryType();
			MethodInfo method = type == null ? null : type.GetMethod(_entryPoint.Substring(_entryPoint.LastIndexOf('.') + 1), BindingFlags.Public | BindingFlags.Static);
			if (method == null)
				throw new ScriptExecutionException("The entry point '" + _entryPoint + "' was not found.", null);
			try
			{
				_returnValue = method.Invoke(null, _arguments);
			}
			catch (TargetInvocationException ex)
			{
				throw new ScriptExecutionException(ex.InnerException.Message, ex.InnerException);
			}
		}

		/// <summary>
		/// Writes a settings object as XML text.
		/// </summary>
		public static string Save(object settings)
		{
			StringWriter writer = new StringWriter();
			new XmlSerializer(settings.GetType()).Serialize(writer, settings);
			return writer.ToString();
		}

		/// <summary>
		/// Reads a settings object of the given type from the text Save wrote.
		/// </summary>
		public static object Load(Type type, string settings)
		{
			return new XmlSerializer(type).Deserialize(new StringReader(settings));
		}

		private Type EntryType()
		{
			int dot = _entryPoint.LastIndexOf('.');
			return _assembly == null || dot < 0 ? null : _assembly.GetType(_entryPoint.Substring(0, dot));
		}

		/// <summary>
		/// The property of the entry point's class or, before an entry point is chosen, of the first
		/// class that has one of that name.
		/// </summary>
		private PropertyInfo GetProperty(string name)
		{
			Type entry = EntryType();
			foreach (Type type in entry != null ? new Type[] { entry } : _assembly.GetTypes())
			{
				PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
				if (property != null)
					return property;
			}
			return null;
		}

		private static bool IsType(Type type, string name)
		{
			return string.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(type.FullName, name, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// The script did not compile; Errors holds one "Kind|Number|Text|File|Line|Column" line per
	/// compiler message, Kind being "Error" or "Warning".
	/// </summary>
	public class ScriptCompilationException : Exception
	{
		private string[] _errors;

		public ScriptCompilationException(string message, string[] errors) : base(message)
		{
			_errors = errors;
		}

		public string[] Errors { get { return _errors; } }
	}

	/// <summary>
	/// The script failed while running.
	/// </summary>
	public class ScriptExecutionException : Exception
	{
		public ScriptExecutionException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
