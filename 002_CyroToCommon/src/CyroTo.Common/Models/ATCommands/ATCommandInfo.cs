/*
 * Base class for AT command descriptions. Subclasses supply the name, command text and target, and
 * ToCmd turns these plus the arguments into the line sent to a device.
 */
using System.Linq;
using System.Text;

namespace CyroTo.Models.ATCommands
{
    public abstract class ATCommandInfo
    {
        public abstract string Name { get; }

        public abstract string CmdText { get; }

        public virtual bool NeedCR { get => true; }

        public virtual bool NeedLF { get => true; }

        public abstract string Target { get; }

        /// <summary>
        /// Receives the builder already holding CmdText. A null or empty argument array adds
        /// nothing, so no '=' appears.
        /// </summary>
        protected virtual StringBuilder FormatParameters(StringBuilder cmd, params object[] @params)
        {
            if (@params is null)
            {
                return cmd;
            }

            if (@params.Length == 0)
            {
                return cmd;
            }

            cmd.Append('=');
            for (int i = 0; i < @params.Length; i++)
            {
                var p = @params[i];
                if (p is null)
                {
                    cmd.Append("NULL");
                }
                else
                {
                    cmd.Append(p.ToString());
                }

                if (i + 1 < @params.Length)
                {
                    cmd.Append(',');
                }
            }

            return cmd;
        }

        /// <summary>
        /// Example: with CmdText AT+X and arguments 1, null and a, the result is AT+X=1,NULL,a
        /// followed by CR and LF while both flags keep their default of true.
        /// </summary>
        public string ToCmd(params object[] @params)
        {
            StringBuilder cmd = new StringBuilder();
            cmd.Append(CmdText);
            this.FormatParameters(cmd, @params);

            if (NeedCR)
            {
                cmd.Append('\r');
            }
            if (NeedLF)
            {
                cmd.Append('\n');
            }
            return cmd.ToString();
        }
    }
}
