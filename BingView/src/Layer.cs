/*
 * Holds the settings of one map layer (a display name, a LayerDataSource value and a URL) as plain
 * read-write properties with no checks. LayerConfig fills one instance for each Layer element it
 * reads.
 */
namespace GARVATRO.BingView
{
    public class Layer
    {
        private string name;
        public string Name
        {
            set
            {
                name = value;
            }
            get
            {
                return name;
            }
        }
        private LayerDataSource dataSource;
        public LayerDataSource DataSource
        {
            set
            {
                dataSource = value;
            }
            get
            {
                return dataSource;
            }
        }
        private string url;
        public string URL
        {
            set
            {
                url = value;
            }
            get
            {
                return url;
            }
        }
        public Layer()
        {
        }
    }
}
