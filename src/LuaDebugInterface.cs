/*
 * Sends log messages both to the console and to a LoggerForm window, which can be shown or hidden,
 * and reads game settings from config.ini.
 */
namespace MrRobot
{
    public class LuaDebugInterface
    {
        private Resources res;
        private LoggerForm LoggerForm;
        private bool Enabled;
        
        public LuaDebugInterface(ref Resources res)
        {
            this.res = res;
            LoggerForm = new LoggerForm();
        }

        public void Dispose()
        {
            LoggerForm.Close();
        }
        
        public void Clear()
        {
            LoggerForm.Clear();
        }
        
        public void Enable(bool OnOff)
        {
            Enabled = OnOff;
            if (Enabled) LoggerForm.Show(); else LoggerForm.Hide();
        }
        
        /// Log text to the logger control
        public void info(string Text, params object[] Args)
        {
            // Text is a composite format string, so any literal braces in it must be doubled.
            System.Console.WriteLine(Text, Args);
            LoggerForm.LogInfo(Text, Args);
            
        }

        public void Panic(string Text)
        {
            System.Console.WriteLine("PANIC: {0}", Text);
            LoggerForm.LogInfo(string.Format("PANIC: {0}", Text));
        }

        /// Read value from config file
        public string ConfigValue(string Key)
        {
            // A new IniFile is built on every call, and each value read is also logged.
            var conf = new IniFile("config.ini");
            var value = conf.Read(Key, "Game");
            info("{0} = {1}", Key, value);
            return value;
        }

    }
}
