/*
 * Resolves serialized type names against the running assembly and ignores the recorded assembly,
 * so stored types load whatever assembly wrote them.
 */
using System.Runtime.Serialization;
using System;
using System.Reflection;

public sealed class VersionDeserializationBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		if (!String.IsNullOrEmpty(assemblyName) && !String.IsNullOrEmpty(typeName))
		{
			return Type.GetType(String.Format("{0}, {1}", typeName, Assembly.GetExecutingAssembly().FullName));
		}
		return null;
	}
}
