/*
 * Describes an output format a slot supports, serialized with a __class tag; metadata built by
 * this constructor always marks the format as not well known.
 */
namespace Garravia.CloudPrintAgent.websocket.entities
{
    public class OutputFormat
    {
        public OutputFormatMetaData metaData;
        public string id;
        public string __class = "OutputFormat";


        public OutputFormat(string id)
        {
            metaData = new OutputFormatMetaData(false);
            this.id = id;
        }
    }

    public class OutputFormatMetaData
    {
        public bool wellKnownFormat;

        public OutputFormatMetaData(bool wellKnownFormat)
        {
            this.wellKnownFormat = wellKnownFormat;
        }
    }
}
