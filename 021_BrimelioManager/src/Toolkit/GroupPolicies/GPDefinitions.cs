/*
 * Defines the two policy classes, each tagged through EnumTag with the registry hive root it maps
 * to, plus an enumeration of policy-template keywords.
 */
namespace Brimelio.Manager.Toolkit.GroupPolicies
{
	public enum PolicyClassType
	{
		[EnumTag("HKEY_LOCAL_MACHINE")]
		MACHINE,
		[EnumTag("HKEY_CURRENT_USER")]
		USER
	}

	public enum PolicyKeyword
	{
		/// <summary>
		/// NONE is the zero value, so a default or unset PolicyKeyword reads as NONE.
		/// </summary>
		NONE,
		TEMPLATE,
		CLASS,
		CATEGORY,
		POLICY,
		PART,
		ITEMLIST,
		NAME,
		ACTIONLIST,
		KEYNAME,
		END,
		SUPPORTED,
		EXPLAIN,
		VALUENAME,
		VALUEON,
		VALUEOFF,
		ACTIONLISTON,
		ACTIONLISTOFF,

		HELP,
		CLIENTEXT,
		CHECKBOX,
		TEXT,
		EDITTEXT,
		NUMERIC,
		COMBOBOX,
		DROPDOWNLIST,
		LISTBOX,
		DEFCHECKED,
		DEFAULT,
		REQUIRED,
		MAXLENGTH,
		OEMCONVERT,
		EXPANDABLETEXT,
		MIN,
		MAX,
		SPIN,
		TXTCONVERT,
		SUGGESTIONS,
		NOSORT,
		VALUEPREFIX,
		ADDITIVE,
		EXPLICITVALUE,
	}
}
