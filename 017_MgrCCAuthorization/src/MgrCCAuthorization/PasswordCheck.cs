using System.Linq;

namespace MgrCCAuthorization
{
   /// <summary>
   /// The rules the authorization-code dialog checks before it accepts a code.
   /// </summary>
   public static class PasswordCheck
   {
      /// <summary>
      /// The symbols a code may hold besides letters and digits.
      /// </summary>
      public const string AllowedSymbols = "!@#$%^&*?_~-£()., ";

      public static bool HasInvalidChar(string password)
      {
         return password.Any(c => !char.IsLetterOrDigit(c) && AllowedSymbols.IndexOf(c) < 0);
      }

      /// <summary>
      /// At least 8 characters with an upper-case letter, a lower-case letter and a digit or a symbol.
      /// </summary>
      public static bool IsStrongPassword(string password)
      {
         return password.Length >= 8
            && password.Any(char.IsUpper)
            && password.Any(char.IsLower)
            && password.Any(c => char.IsDigit(c) || AllowedSymbols.IndexOf(c) >= 0);
      }
   }
}
