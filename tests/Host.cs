using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClassLibrary1;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Does the host's part: signs Calc in to a store and drives the dialogs that Calc shows.
    /// </summary>
    static class Host
    {
        public static readonly string Store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "server.json");

        // A copy of the sample store under another domain.
        public static string StoreOf(string domain)
        {
            string path = Path.Combine(Path.GetTempPath(), domain + "-server.json");
            File.WriteAllText(path, File.ReadAllText(Store).Replace("\"LAW\"", "\"" + domain + "\""));
            return path;
        }

        public static string Login(ICalc calc, string url)
        {
            string user, token, domain, endPoint, lastError;
            int error;
            Assert.True(calc.Imanage_Login(url, false, out user, out token, out domain, out endPoint, out lastError, out error), lastError);
            return token;
        }

        // Acts on the first dialog that the next call shows; dispose it after the call.
        public static Timer Drive(Action<Form> act)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    act(form);
                }
            };
            timer.Start();
            return timer;
        }

        public static T Get<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }
    }
}
