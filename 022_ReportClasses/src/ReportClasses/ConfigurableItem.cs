/*
 * Holds one pair of strings, with Name exposing the identifier and Text exposing the value.
 */
namespace ReportClasses
{
    public class ConfigurableItem
    {
        private string identifier;
        private string value;

        public string Name
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public string Text
        {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
