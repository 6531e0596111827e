/// <summary>
/// Holds two internal version-string constants and has no other members.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "2.0.0";
    internal const string Costura = "1.6.2.0";
}
