using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace MgrCCAuthorization
{
   public class PasswordOptions
   {
      /// <summary>
      /// Required minimum length of the password (0 = no minimum).
      /// </summary>
      public int RequiredLength;

      /// <summary>
      /// Required number of unique characters in the password (0 = no minimum).
      /// </summary>
      public int RequiredUniqueChars;

      /// <summary>
      /// Require at least one digit in the password (0-9).
      /// </summary>
      public bool RequireDigit;

      /// <summary>
      /// Require at least one lower-case (a-z) character in the password.
      /// </summary>
      public bool RequireLowercase;

      /// <summary>
      /// Require at least one special character (!@#$%^&*?_~-£().,) in the password.
      /// </summary>
      public bool RequireNonAlphanumeric;

      /// <summary>
      /// Require at least one upper-case (A-Z) character in the password.
      /// </summary>
      public bool RequireUppercase;
   }

   /// <summary>
   /// Utility class to generate a very strong password
   /// </summary>
   public class StrongPassword
   {
      protected string password = "";

      /// <summary>
      /// Construct a new password with the required guidelines.
      /// </summary>
      public StrongPassword(PasswordOptions opts = null)
      {
         // With no options, asks for 8 characters, 4 distinct, and one of each class.
         if (opts == null)
            opts = new PasswordOptions()
            {
               RequiredLength = 8,
               RequiredUniqueChars = 4,
               RequireDigit = true,
               RequireLowercase = true,
               RequireNonAlphanumeric = true,
               RequireUppercase = true
            };

         // Set order matters: indexes 0 to 3 are upper-case, lower-case, digit and symbol.
         string[] chars = { "ABCDEFGHJKLMNOPQRSTUVWXYZ", "abcdefghijkmnopqrstuvwxyz", "0123456789", "!@#$%^&*?_~-£().," }; // we dont use all posible chars people may expects i.e. | " \ '
         using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
         {
            List<char> pword = new List<char>();

            // we do this randomly to visually improve randomness of the password where we require a char
            if (opts.RequireUppercase) pword.Insert(Next(rnd, 0, pword.Count + 1), chars[0][Next(rnd, 0, chars[0].Length)]);
            if (opts.RequireLowercase) pword.Insert(Next(rnd, 0, pword.Count + 1), chars[1][Next(rnd, 0, chars[1].Length)]);
            if (opts.RequireDigit) pword.Insert(Next(rnd, 0, pword.Count + 1), chars[2][Next(rnd, 0, chars[2].Length)]);
            if (opts.RequireNonAlphanumeric) pword.Insert(Next(rnd, 0, pword.Count + 1), chars[3][Next(rnd, 0, chars[3].Length)]);
            // now just add any random chars to get a the required length and require diversity
            while (pword.Count < opts.RequiredLength || pword.Distinct().Count() < opts.RequiredUniqueChars)
            {
               // Picks a set first, then a character, so each set is equally likely but characters
               // in the shorter digit set come up more often than single letters.
               string charSet = chars[Next(rnd, 0, chars.Length)];
               pword.Insert(Next(rnd, 0, pword.Count + 1), charSet[Next(rnd, 0, charSet.Length)]);
            }

            password = new string(pword.ToArray());
         }
      }

      /// <summary>
      /// Returns a uniformly distributed random number in [minValue, maxValue), or minValue if the range is empty.
      /// </summary>
      private static int Next(RandomNumberGenerator rng, int minValue, int maxValue)
      {
         // Returns minValue for an empty or inverted range instead of dividing by zero.
         if (maxValue <= minValue)
            return minValue;

         uint range = (uint)(maxValue - minValue);
         // Discards the top partial block of uint values so every remainder mod range is equally
         // likely. For range 10, limit is 4294967290 and draws of 4294967290 and above are
         // retried.
         uint limit = uint.MaxValue - uint.MaxValue % range;
         byte[] buffer = new byte[4];
         uint value;
         do
         {
            rng.GetBytes(buffer);
            value = BitConverter.ToUInt32(buffer, 0);
         } while (value >= limit);

         // The result stays in [minValue, maxValue) because value % range is below range.
         return minValue + (int)(value % range);
      }

      public string Password
      {
         get => password;
         set => password = value;
      }
   }
}
