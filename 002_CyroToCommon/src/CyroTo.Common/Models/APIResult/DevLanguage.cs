/*
 * Declares API language codes: CH_ZN is 1, EN_US is 2.
 */
using CyroTo.Models.ATCommands;

namespace CyroTo.Models.APIResult
{
    public enum ApiLang
    {
        CH_ZN = 1,
        EN_US = 2,
    }
}
