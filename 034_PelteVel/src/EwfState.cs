namespace PelteVel;

/// <summary>
/// Enabled is 0 and Disabled is 1, and -1 marks that the state is not available; compare against
/// the names, not a true or false meaning.
/// </summary>
public enum EwfState
{
	Enabled = 0,
	NotAvailable = -1,
	Disabled = 1
}
