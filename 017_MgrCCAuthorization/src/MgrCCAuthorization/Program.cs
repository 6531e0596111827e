using System;
using System.Windows.Forms;

namespace MgrCCAuthorization
{
   /// <summary>
   /// Example host of the dialog: MgrCCAuthorization.exe [code [description]] shows it and prints
   /// the code and description it returns.
   /// </summary>
   static class Program
   {
      [STAThread]
      static int Main(string[] args)
      {
         using (var dlg = new AddEditCode(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : ""))
         {
            if (dlg.ShowDialog() != DialogResult.OK)
               return 1;
            Console.WriteLine(dlg.Code);
            Console.WriteLine(dlg.Description);
            return 0;
         }
      }
   }
}
