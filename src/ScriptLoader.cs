/*
 * MoonSharp script loader that ignores the requested file name and always returns the text of one
 * embedded assembly resource named "<assembly name>.boot.bios", or null if that resource is
 * missing. ScriptFileExists answers true for every name, so every require goes through LoadFile.
 */
using System;
using System.IO;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;

namespace MrRobot
{
    public class ScriptLoader : ScriptLoaderBase
    {
        string ScriptDirectory;

        public ScriptLoader(ref Resources res)
        {
            ScriptDirectory = res.GamePath;
        }

        public override string ResolveModuleName(string modname, Table globalContext)
        {
            // Only the extension is changed, so a module name "foo" resolves to "foo.lua".
            return Path.ChangeExtension(modname, "lua");
        }
                
        //I HATE MOONSHARP SO MUCH. DONT'T WANT TO DEAL WITH ON-DEVICE SCRIPTS AND THIS LETS ME RUN IT EMBEDDED
        public override object LoadFile(string file, Table globalContext)
        {
            return LoadEmbedded(file);
        }

        object LoadEmbedded(string file)
        {
          Console.WriteLine("Loading Embedded: {0}",file);
          Assembly assembly = Assembly.GetExecutingAssembly();
          // The resource name is built from the assembly's simple name, so renaming the assembly
          // changes which resource is looked up.
          String filename = string.Format ("{0}.boot.bios", assembly.GetName().Name);
          Stream s = assembly.GetManifestResourceStream(filename);
          if (s == null) {
            Console.WriteLine("Resource not found: {0}", filename);
            return null;
          }
          using (StreamReader reader = new StreamReader(s)) {
            return reader.ReadToEnd();
          }
        }

        public override bool ScriptFileExists(string name)
        {
            return true;
        }
    }
}
