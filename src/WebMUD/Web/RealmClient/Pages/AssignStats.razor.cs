/*
 * Shows the stat-training screen for one player character, named by the GUID in the route. On
 * startup it loads the character over HTTP to learn its realm, then opens a SignalR connection to
 * that realm's hub. It registers a handler for realm events and then asks the hub for the
 * character's base stats. It polls every 100 ms until the handler has stored the reply. It then
 * opens the TrainStats modal, and if the player confirms, it sends the chosen values back to the
 * hub as a text command.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;
using WebMUD.Core.Shared;
using WebMUD.Web.RealmClient.Components;

namespace WebMUD.Web.RealmClient.Pages
{
    /// <summary>
    /// The guid constraint means the page matches only when the segment parses as a Guid, and that
    /// value is bound to PlayerCharacterID.
    /// </summary>
    [Route("/assignstats/{PlayerCharacterID:guid}")]
    public class AssignStats : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// InitHubConnection creates this connection, HookEvents, RequestCharacterInfo and
        /// TrainStatsSubmit use it, and DisposeAsync closes it.
        /// </summary>
        private HubConnection hubConnection = null;

        /// <summary>
        /// The page renders only a heading and a loading line, because the stat editor itself
        /// appears in the modal.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h3>Assign Character Points</h3>");

            if (CharacterInfo == null)
            {
                __builder.AddMarkupContent(1, "<span>Retrieving Character Info...</span>");
            }
        }

        [Parameter]
        public Guid PlayerCharacterID { get; set; }

        [Inject]
        protected HttpClient Http { get; set; }

        [Inject]
        protected AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        RealmInfo Realm { get; set; }
        /// <summary>
        /// Only the RealmEvent handler sets this, and its becoming non-null ends the wait loop in
        /// RequestCharacterInfo.
        /// </summary>
        CharacterBaseStats CharacterInfo { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Realm must be loaded first, because the hub URL and the RealmID sent in every
            // request come from it.
            var character = await Http.GetFromJsonAsync<PlayerCharacter>($"Character/{PlayerCharacterID}");
            Realm = character.Realm;

            // The order matters: the connection must exist before handlers can be registered, and
            // the handler must be registered before the request goes out so the reply is not
            // missed.
            await InitHubConnection();
            HookEvents();
            await RequestCharacterInfo();
        }

        protected async Task InitHubConnection()
        {
            // Calling this again disposes the old connection before a new one is built, so one
            // page never holds two live connections.
            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync();
                hubConnection = null;
            }

            hubConnection = new HubConnectionBuilder().WithUrl(Realm.SignalRurl)
                .Build();

            await hubConnection.StartAsync();
        }

        public async ValueTask DisposeAsync()
        {
            if (hubConnection != null)
            {
                await hubConnection.DisposeAsync();
            }
        }

        protected void HookEvents()
        {
            // HANDLE REALM EVENTS
            hubConnection.On<RealmEvent>("RealmEvent", async (realmEvent) =>
            {
                Console.WriteLine($"Received RealmEvent - {realmEvent.Type}");

                switch (realmEvent.Type)
                {
                    case RealmEventType.RealmCharacterInfo:
                        {
                            // HANDLE ERROR
                            if (realmEvent.EventData == null)
                            {
                                Console.WriteLine("EventData is null!");
                                // Returning here only exits the handler, so CharacterInfo stays
                                // null and the wait loop keeps polling.
                                return;
                            }

                            var realmCharacter = realmEvent.EventDataTo<RealmCharacterInfoPacket>();
                            // This does not call StateHasChanged, and the polling loop is what
                            // notices the new value.
                            CharacterInfo = realmCharacter.CharacterBaseInfo;

                            break;
                        }
                }
            });
        }

        protected async Task RequestCharacterInfo()
        {
            var request = new CharacterInfoRequest
            {
                UserID = await GetUserID(),
                RealmID = Realm.RealmId,
                PlayerCharacterID = PlayerCharacterID
            };

            // The request is built before this check, so GetUserID still runs even when the
            // request is abandoned.
            if (hubConnection == null || hubConnection.State == HubConnectionState.Disconnected)
            {
                Console.WriteLine("HubConnection is Disconnected - Can't request Character Info! Aborting!");
                return;
            }

            Console.WriteLine("Sending CharacterInfoRequest...");

            await hubConnection.InvokeAsync("CharacterInfoRequest", request);

            // The InvokeAsync call only delivers the request, and the data arrives later through
            // the RealmEvent handler, so the loop checks every 100 ms.
            while (CharacterInfo == null)
            {
                Console.WriteLine($"Waiting for CharacterInfo...");
                await Task.Delay(100);
            }

            Console.WriteLine("CharacterInfo received successfully!");

            // Passing true makes this await the modal's result, so initialization finishes only
            // after the modal closes.
            await ShowTrainStats(true);
        }

        protected async Task<Guid> GetUserID()
        {
            var authState = await AuthenticationStateProvider.GetAuthenticationStateAsync();
            ClaimsPrincipal user = authState.User;

            // First throws if no claim has type sub, and Guid.Parse throws if that claim's value
            // is not a GUID.
            var userID = Guid.Parse(user.Claims.First(x => x.Type == "sub")?.Value);

            return userID;
        }

        #region Modal
        [CascadingParameter]
        public IModalService Modal { get; set; } = default!;

        public async Task ShowTrainStats(bool waitTilSave)
        {
            var parameters = new ModalParameters()
                .Add("AllowCancel", false)
                .Add("CharacterInfo", CharacterInfo);

            var modal = Modal.Show<TrainStats>($"Train Stats - {CharacterInfo.FirstName} ({CharacterInfo.RealmName})", parameters);

            if (waitTilSave == true)
            {
                // If the player cancels, nothing is sent, and Data is assumed to hold the edited
                // CharacterBaseStats.
                var result = await modal.Result;
                if (result.Confirmed)
                {
                    var trainedStats = (CharacterBaseStats)result.Data;
                    await TrainStatsSubmit(trainedStats.Strength, trainedStats.Intellect, trainedStats.Willpower, trainedStats.Agility, trainedStats.Health, trainedStats.Charm);
                }
            }
        }

        // Submit after completing training stats
        public async Task TrainStatsSubmit(int strength, int intellect, int willpower, int agility, int health, int charm)
        {
            // The stats are joined in a fixed order, so strength 10, intellect 12, willpower 8,
            // agility 9, health 11 and charm 7 give the command "trainstats 10 12 8 9 11 7".
            await hubConnection.InvokeAsync("PlayerCommand", new PlayerCommandRequest
            {
                PlayerCharacterID = PlayerCharacterID,
                RealmID = Realm.RealmId,
                UserID = await GetUserID(),
                Command = $"trainstats {strength} {intellect} {willpower} {agility} {health} {charm}"
            });
        }
        #endregion
    }
}
