using System;

namespace RulWizComExample
{
    /// <summary>
    /// The host's part of RulWizCom without COM: RulWizComExample.exe [rule file] opens the rules
    /// wizard on the file (default rule.dat in the current folder). OK saves the rule into it;
    /// the next run shows the saved rule.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string spath = (args.Length > 0) ? args[0] : "rule.dat";
            bool bsaved = new RulWizCom.RulWizCom().ShowWizardFile(spath);
            Console.WriteLine(bsaved ? "Rule saved to " + spath : "Cancelled, " + spath + " unchanged");
            return bsaved ? 0 : 1;
        }
    }
}
