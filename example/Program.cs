// The host's part of Grasshopper, as a console program: it loads the built plug-in, reads its
// GH_AssemblyInfo, runs its GH_AssemblyPriority and honours the answer, lists the components by
// category, then solves a definition file (see README) through the stand-in GH_Document.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;

namespace BellaNex.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BellaNex.dll"));

            var info = (GH_AssemblyInfo)Activator.CreateInstance(plugin.GetTypes().First(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Console.WriteLine($"{info.Name} {info.AssemblyVersion} by {info.AuthorName}");
            Console.WriteLine(info.Description);

            foreach (var type in plugin.GetTypes().Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var answer = ((GH_AssemblyPriority)Activator.CreateInstance(type)).PriorityLoad();
                Console.WriteLine($"{type.FullName}.PriorityLoad: {answer}");
                if (answer == GH_LoadingInstruction.Abort)
                {
                    Console.WriteLine("The plug-in refused to load: its licence agreement (EULA) has not been accepted.");
                    return 2;
                }
            }

            var components = plugin.GetTypes()
                .Where(t => t.IsPublic && !t.IsAbstract && typeof(GH_Component).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (GH_Component)Activator.CreateInstance(t))
                .ToList();
            Console.WriteLine($"{components.Count} components");
            foreach (var group in components.GroupBy(c => c.Category + " > " + c.SubCategory).OrderBy(g => g.Key))
            {
                Console.WriteLine(group.Key);
                foreach (var c in group.OrderBy(c => c.Name))
                    Console.WriteLine($"  {c.Name} ({c.NickName}){(c.Exposure == GH_Exposure.hidden ? " [hidden]" : "")}");
            }
            return 0;
        }
    }
}
