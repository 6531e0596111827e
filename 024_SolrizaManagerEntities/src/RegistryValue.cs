/*
 * Keeps one registry value as a kind code plus a string; the typed setters record the kind and
 * encode data into that string, which the Binary getter parses back.
 */
using System;
using Microsoft.Win32;

namespace Solriza.Manager.Entities
{

	[Serializable]
	public class RegistryValue
	{
	
		public		RegistryValue()
		{
			type = (int)RegistryValueKind.String;
			value = "default";
		}

		private int type;
		public int Type 
		{ 
			get { return type; } 
			set { type = value; }
		}

		private string value;
		public string Value 
		{ 
			get { return value; } 
			set { this.value = value; }
		}

		public string Sz 
		{ 
			get { return this.value; } 
			set 
			{
				this.type = (int)RegistryValueKind.String;
				this.value = value;
			}
		}

		public int DWord
		{ 
			set 
			{
				this.type = (int)RegistryValueKind.DWord;
				// Stored as eight uppercase hex digits, so 255 becomes "000000FF".
				this.value = value.ToString("X8");
			}
		}

		public byte[] Binary
		{
			get 
			{
				string[] values = null;
				byte[] result = null;

				// The string is read as comma-separated hex bytes, so "0A,FF" gives 0x0A and 0xFF.
				values = value.Split(new char[]{','});
				result = new byte[values.Length];

				for (int i = 0 ; i < values.Length ; i++)
					result[i] = byte.Parse(values[i],System.Globalization.NumberStyles.HexNumber);

				return result;
			}
			
			set 
			{
				this.type = (int)RegistryValueKind.Binary;
			
				if (value.Length >= 1)
					this.value = value[0].ToString("X2");
				// Each later byte is appended after a comma, so {10, 255} becomes "0A,FF".
				for (int i = 1 ; i < value.Length ; i++)
					this.value = this.value + "," + value[i].ToString("X2");
			}
		}
	}
}
