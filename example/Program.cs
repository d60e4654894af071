/*
 * Reads commands from standard input, one per line, and calls the matching ICalc method by name
 * through reflection. Main splits each line into words and maps the first word to a method name
 * and argument values. Call then fills the method's in parameters in declaration order from those
 * values and invokes it. It prints the return value and then every out parameter that the call
 * filled.
 */
using System;
using System.Linq;
using System.Reflection;
using ClassLibrary1;

namespace Example
{
    /// <summary>
    /// An example host: creates Calc and, for each line typed on standard input, calls one ICalc
    /// method and prints its return value and each out value as "name: value".
    /// </summary>
    static class Program
    {
        const string Usage = "commands: login URL [cloud] | settoken URL TOKEN USER DOMAIN | current [URL] | logout URL | open EXT [multi] [select] | save NAME EXT | version DOCID | select | profile NAME";

        /// <summary>
        /// The ICalc calls show Windows Forms dialogs, as the tests drive them, and Windows Forms
        /// needs a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ICalc calc = new Calc();
            Console.WriteLine(Usage);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // An argument left out is passed as "".
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Concat(Enumerable.Repeat("", 5)).ToArray();
                try
                {
                    // The five padding entries make words[0] through words[4] always exist, so a
                    // blank or whitespace-only line gives words[0] == "" and reaches the empty
                    // case.
                    switch (words[0])
                    {
                        // Only the exact third word "cloud" sets the flag; any other word, or
                        // none, passes false.
                        case "login": Call(calc, "Imanage_Login", words[1], words[2] == "cloud"); break;
                        case "settoken": Call(calc, "Imanage_SetToken", words[1], words[2], words[3], words[4]); break;
                        case "current":
                            // With a URL, "current" first sets the site and then reads it back;
                            // without one, it only reads.
                            if (words[1] != "")
                            {
                                Call(calc, "Imanage_SetCurrentServerSite", words[1]);
                            }
                            Call(calc, "Imanage_GetCurrentServerSite");
                            break;
                        case "logout": Call(calc, "Imanage_DisLogin", words[1]); break;
                        // The flags are found anywhere in the line, so "open .pdf multi select"
                        // and "open .pdf select multi" make the same call, while the extension
                        // must be the second word.
                        case "open": Call(calc, "Imanage_OpenDlg", words.Contains("select"), words.Contains("multi"), words[1]); break;
                        case "save": Call(calc, "Imanage_SaveNewDocDlg", words[1], words[2]); break;
                        case "version": Call(calc, "Imanage_SaveNewVersionDocDlg", words[1]); break;
                        case "select": Call(calc, "Imanage_SaveNewVersionSelect"); break;
                        case "profile": Call(calc, "Imanage_ShowProfileDlg", words[1]); break;
                        case "": break;
                        default: Console.WriteLine(Usage); break;
                    }
                }
                catch (TargetInvocationException e)
                {
                    // Invoke wraps an exception thrown inside the called method in
                    // TargetInvocationException, so only those are caught here; any other
                    // exception ends the loop.
                    Console.WriteLine("error: " + e.InnerException.Message);
                }
            }
        }

        // Passes the values to the method's in parameters in order, as a late-bound host does.
        static void Call(ICalc calc, string name, params object[] values)
        {
            MethodInfo method = typeof(ICalc).GetMethod(name);
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            int next = 0;
            // For Imanage_SaveNewDocDlg, whose only in parameters are the name first and the
            // extension last with outs between, the values ("Memo", ".pdf") go to args[0] and the
            // last slot, and every out slot stays null.
            for (int i = 0; i < args.Length; i++)
            {
                if (!parameters[i].IsOut)
                {
                    args[i] = values[next++];
                }
            }
            // Invoke copies each out value back into args, which is why the second loop can print
            // them.
            Console.WriteLine(name + ": " + method.Invoke(calc, args));
            for (int i = 0; i < args.Length; i++)
            {
                if (parameters[i].IsOut)
                {
                    Console.WriteLine("  " + parameters[i].Name + ": " + args[i]);
                }
            }
        }
    }
}
