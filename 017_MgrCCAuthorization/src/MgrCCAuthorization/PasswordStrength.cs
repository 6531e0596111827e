/*
 * Ranks password strength in ascending order, from Blank to VeryStrong.
 */
namespace MgrCCAuthorization
{
   public enum PasswordStrength
   {
      /// <summary>
      /// Blank is the default value 0, so it compares lowest.
      /// </summary>
      Blank,
      VeryWeak,
      Weak,
      Medium,
      Strong,
      VeryStrong
   }
}
