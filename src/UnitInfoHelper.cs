/*
 * The constructor registers the software, hardware and extra collectors in that order, and GetInfo
 * runs them in the same order against a fresh data set, deciding by method name whether each one
 * runs. An optional log handler receives each run or skip decision and any error text. Dispose
 * invokes the handlers registered through RegDisposeHandlerDelegate. Default is a lazily created
 * shared instance with no log handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GARVERA.UnitInfo.Helper;
using System.Reflection;
using GARVERA.UnitInfo.Entity;

namespace GARVERA.UnitInfo
{
    public partial class UnitInfoHelper : UnitInfoExtHelper, IDisposable
    {
        /**
         * /// <para name="Featrue"> Callback Function with value can bypass default exclude list. False = Skip, True = Enforce Query. </para>
         * 
         * **/

        private static readonly Lazy<UnitInfoHelper> DefaultInstance = new Lazy<UnitInfoHelper>(() => new UnitInfoHelper());
        /// <summary>
        /// Created on first access; Lazy&lt;T&gt; in its default mode builds it only once, even
        /// under concurrent access.
        /// </summary>
        public static UnitInfoHelper Default => DefaultInstance.Value;
        public UnitDataSet UnitInfo { get; private set; }
        readonly string DllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private readonly Action<string> OutputInfoHandler;
        private Action DisposeHandler;
        public UnitInfoHelper()
        {
            this.UnitInfo = new UnitDataSet();
            InitSWInfoSet();
            InitHWInfoSet();
            InitExtraInfo();
            //Extract DLL files
            ResourceHelper.ExtractFiles();
        }
        public UnitInfoHelper(Action<string> LogHanlder) : this()
        {
            OutputInfoHandler += LogHanlder;
        }
        /// <summary>
        /// Holds collectors in registration order, which is also the order GetInfo runs them in.
        /// </summary>
        private List<Action> CollectorSet = new List<Action>();
        private string DefaultExcludeList { get; set; } = "";
        private void AppendToDefaultExcludeList(string Feature)
        {
            // Each name ends with ';', so splitting the list also yields a trailing empty name,
            // which only adds an unused false entry.
            DefaultExcludeList += Feature + ";";
        }
        public UnitDataSet GetInfo() =>
            GetInfo(null, false, false);
        public UnitDataSet GetInfo(Dictionary<string, bool> Featrue, bool StrictMode, bool SuppressExp)
        {
            // A dictionary from the caller is used as is, so default-excluded names are written
            // into it as false.
            Dictionary<string, bool> FeatureEx = Featrue ?? new Dictionary<string, bool>();
            // Each call fills a fresh data set, so a repeated call does not add to the lists and
            // totals that the call before it left.
            this.UnitInfo = new UnitDataSet()
            {
                product_hardware_subject = new HWInfo(),
                product_software_subject = new SWInfo(),
                test_machine_setting = new ExtraInfo()
            };
            DefaultExcludeList.Split(';')?.ToList().ForEach(x =>
            {
                if (!FeatureEx.ContainsKey(x))
                    FeatureEx[x] = false;
            });
            foreach (Action x in CollectorSet)
            {
                try
                {
                    var name = x.Method.Name;
                    // A collector runs if its name maps to true, or if its name is absent and
                    // StrictMode is off. With no map and StrictMode off, all collectors except
                    // Query_Ext_TjMax run; with StrictMode on, only names mapped to true run.
                    if ((FeatureEx.ContainsKey(name) && FeatureEx[name]) ||
                        !FeatureEx.ContainsKey(name) && !StrictMode)
                    {
                        OutputInfoHandler?.Invoke("Invoke InfoQuery Function: " + name);
                        x?.Invoke();
                    }
                    else
                    {
                        OutputInfoHandler?.Invoke("Invoke InfoQuery Function: " + name + " - Skip");
                    }
                }
                catch (Exception ex)
                {
                    OutputInfoHandler?.Invoke($"{ex.StackTrace}, {ex.Message}, {ex}");
                    // Errors are always logged. With SuppressExp the remaining collectors still
                    // run; without it the exception reaches the caller with its stack.
                    if (!SuppressExp) throw;
                }
            }
            return this.UnitInfo;
        }
        public void Dispose()
        {
            DisposeHandler?.Invoke();
        }
        void RegCollectorHandlerDelegate(Action InfoCollector)
        {
            if (InfoCollector == null)
                return;
            // A null collector or one already in the list (by delegate equality) is ignored.
            if (!CollectorSet.Contains(InfoCollector))
                CollectorSet.Add(InfoCollector);
        }
        /// <summary>
        /// Handlers are chained into one multicast delegate that Dispose calls.
        /// </summary>
        void RegDisposeHandlerDelegate(Action DispHandler) =>
            DisposeHandler += DispHandler;

    }
}
