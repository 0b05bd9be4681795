/*
 * Creates OData clients aimed at the game service root; every call returns a new ODataClient whose
 * settings carry only that base URL.
 */
using Simple.OData.Client;

namespace QuestNotesCommon.Model.Service
{
    /// <summary>
    /// ゲームサーバーのODataサービスのクライアントを生成するクラスです。
    /// </summary>
    public static class ODataClientFactory
    {
        /// <summary>
        /// ODataサービスのルートURLです。
        /// </summary>
        public const string ServiceUrl = "https://service.notes-app.example/odata/";

        /// <summary>
        /// ODataサービスのクライアントを生成します。
        /// </summary>
        public static ODataClient Create()
        {
            return new ODataClient(new ODataClientSettings { UrlBase = ServiceUrl });
        }
    }
}
