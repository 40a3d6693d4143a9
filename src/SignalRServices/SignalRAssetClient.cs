using Microsoft.AspNet.SignalR.Client;
using System.Threading.Tasks;
using DorviVel.Model;
using System.ComponentModel;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace DorviVel.SignalRServices
{
    public class SignalRAssetClient : INotifyPropertyChanged
    {
        #region Declare Instances and Public Implements Code
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Declare Type Connection and SignalR
        //Used For HubConnctin
        //The connection to the SignalRHub
        private HubConnection Connection;

        //Proxy created on the fly
        private IHubProxy AssetsHubProxy;
        #endregion

        #region Declare Events and Instances
        //The delegate to the Actions received from the Server
        public delegate void MessageReceived(clsCommon assetsQ);

        //The event associated with the Message Received delegate
        public event MessageReceived OnMessageReceived;

        #endregion

        #region Methods
        
        //Constructor
        //With the url create an new HubConnection
        public SignalRAssetClient(string url)
        {
            // The proxy and its handlers are set up in the constructor, before Start, because the
            // SignalR client does not allow creating hub proxies after the connection has started.
            Connection = new HubConnection(url);

            // Every state change raises only "ConnectionState". Bindings to
            // IsConnectedOrConnecting get no notification of their own.
            Connection.StateChanged += obj => OnPropertyChanged("ConnectionState");

            //Create the Proxy as the name of the Hub
            AssetsHubProxy = Connection.CreateHubProxy("AssetsHub");

            /* And Map the server-side updatedClients call to our OnMessageReceived event*/
            AssetsHubProxy.On<clsCommon>("updatedClients", assetsQ => OnMessageReceived?.Invoke(assetsQ));
            
        }

        //Sends the current assets to all clients connected to the hub
        public void NotifyCurrentAssetsToAllClients(clsCommon qAssets)
        {   /* Invoke the "updatedClients" method, passing along the current assets*/
            // The returned task is not awaited, so this returns before the server call completes
            // and any failure is not seen here.
            AssetsHubProxy.Invoke("updatedClients", qAssets);
        }

        //Start is the function for the actions in the Connection
        public Task Start()
        {
            return Connection.Start();
        }

       
        /// <summary>
        /// The client is returned only after Start has completed. If Start throws, the exception
        /// reaches the caller and no client is returned.
        /// </summary>
        public static async Task<SignalRAssetClient> CreateAndStart(string url)
        {
            var client = new SignalRAssetClient(url);
            await client.Start();
            return client;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Connecting and Reconnecting also count as true.
        /// </summary>
        public bool IsConnectedOrConnecting => Connection.State != ConnectionState.Disconnected;
        public ConnectionState ConnectionState => Connection.State;
        
        #endregion
    }
}
