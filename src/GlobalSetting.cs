/*
 * Holds the base address of the online service, shared through one static instance.
 */
namespace BarcodeServer
{
    public class GlobalSetting
    {
        public GlobalSetting()
        {
            ApiUri = "https://barcode-api.example";

        }

        public string ApiUri { get; set; }

        public static GlobalSetting Instance { get; } = new GlobalSetting();
    }
}
