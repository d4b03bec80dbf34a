/*
 * Looks up a registered AT command by its target and its exact, case-sensitive name.
 */
using System;
using System.Linq;
using CyroTo.Models.ATCommands.Internals;

namespace CyroTo.Models.ATCommands
{
    public static class ATCmdIndex
    {
        public static ATCommandInfo Get(string name, string target)
        {
            // An unknown target gives an empty group, which also leads to the exception below. A
            // name registered twice for one target makes SingleOrDefault throw.
            var cmd = InternalATCommandIndex.aTCommands[target].SingleOrDefault(i => i.Name.Equals(name));
            if (cmd is null)
            {
                throw new InvalidOperationException($"can not find cmd named {name}@{target}");
            }

            return cmd;
        }
    }
}
