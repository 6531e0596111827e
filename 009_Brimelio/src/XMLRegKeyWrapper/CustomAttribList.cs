namespace XMLRegKeyWrapper
{
	/// <summary>
	/// Holder that the XMLValues_* tables and the controllers import statically; the attribute
	/// classes it grouped (XMLConfigAttr, XMLValueAttribute, ...) stand in this namespace.
	/// </summary>
	public static class CustomAttribList
	{
	}
}
