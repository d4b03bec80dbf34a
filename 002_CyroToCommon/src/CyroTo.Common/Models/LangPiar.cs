/*
 * Pairs a language Name with the text shown for it.
 */
namespace CyroTo.Models
{
    public class LangPiar
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
