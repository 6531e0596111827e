/*
 * Holds two tool version strings as internal string constants.
 */
using System.Runtime.CompilerServices;

[CompilerGenerated]
internal class ProcessedByFody
{
	internal const string FodyVersion = "2.0.0";

	internal const string Costura = "1.6.2.0";
}
