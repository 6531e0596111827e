/*
 * Provides one namespace string as a compile-time constant, so every use of it stays identical.
 */
namespace Brimelio.Manager.Remoting {
    //*******************************************************************
    //      Constants
    //*******************************************************************
    public class Constants {
        public const string Namespace = "http://telvenia.com/Brimelio.Manager.Remoting";
    }
}
