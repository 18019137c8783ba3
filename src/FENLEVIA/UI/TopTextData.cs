/*
 * One queued banner for IngameSection's top text: its text, font size and presentation style.
 */
namespace FENLEVIA.UI
{
    public class TopTextData
    {
        public string showText;
        public float fontSize;
        public TopTextShowType showType;
    }
}
