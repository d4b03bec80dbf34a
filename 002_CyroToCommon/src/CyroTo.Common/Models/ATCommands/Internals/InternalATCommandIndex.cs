/*
 * Builds, once on first use, a lookup from target to one instance of each ATCommandInfo subclass
 * found in the assemblies loaded at that moment. Each instance is made with
 * Activator.CreateInstance.
 */
using System;
using System.Linq;

namespace CyroTo.Models.ATCommands.Internals
{
    internal static class InternalATCommandIndex
    {
        internal static ILookup<string, ATCommandInfo> aTCommands;

        static InternalATCommandIndex()
        {
            var index = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a =>
                {
                    // Assemblies whose types cannot be listed are skipped, so they don't fail the
                    // whole scan.
                    try
                    {
                        return a.GetTypes().Length > 0;
                    }
                    catch
                    {
                        return false;
                    }
                })
                .SelectMany(a => a.GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(ATCommandInfo)))
                    .Select(t => Activator.CreateInstance(t))
                    .Cast<ATCommandInfo>());

            // One target key may hold several commands.
            aTCommands = index.ToLookup(i => i.Target);
        }
    }
}
