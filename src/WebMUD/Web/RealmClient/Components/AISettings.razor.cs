/*
 * Blazor modal code-behind that lets the player edit a character's automation settings. On first
 * render it fetches the character's known spells, sorts them into combat, heal and buff lists,
 * then fetches the saved settings and copies each value into a flat bindable property. Saving
 * reverses that copy into a shared AISettings object, rebuilds the ordered bless-spell list from
 * five fixed slots, hands it to Realm.SaveAISettings and closes the modal with an Ok result. The
 * spell lists, the settings properties and CurrentTab are all state that the markup reads; only
 * ClickTab, ShowDialog and the load methods trigger re-renders.
 */
using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using WebMUD.Core.Shared;
using WebMUD.Web.RealmClient.Pages;

namespace WebMUD.Web.RealmClient.Components
{
    public partial class AISettings
    {
        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Tabs of the dialog; only one is shown at a time, chosen through ClickTab.
        /// </summary>
        private enum TabChoice
        {
            CombatMisc,
            Health,
            HealRest,
            BlessSpellsParty,
            Cash
        }

        private TabChoice CurrentTab { get; set; } = TabChoice.CombatMisc;

        /// <summary>
        /// Supplied by the enclosing Blazored modal; SaveChanges and Cancel both call it, so the
        /// component must be opened as a modal.
        /// </summary>
        [CascadingParameter] private Blazored.Modal.BlazoredModalInstance BlazoredModal { get; set; } = null;

        [Parameter]
        public Realm Realm { get; set; }

        /// <summary>
        /// Reading this throws InvalidOperationException if the realm has no player character ID.
        /// </summary>
        public Guid PlayerCharacterID => Realm.PlayerCharacterID.Value;

        public string PlayerName { get; set; }
        public int RealmID { get; set; }
        public string RealmName { get; set; }
        public int HPRestMaxPercent { get; set; }
        public int HPRestIfBelowPercent { get; set; }
        public int HPHealRestPercent { get; set; }
        public int HPHealCombatPercent { get; set; }
        public int HPRunIfBelowPercent { get; set; }
        public int HPHangIfBelowPercent { get; set; }
        public int MARestMaxPercent { get; set; }
        public int MARestIfBelowPercent { get; set; }
        public int MAHealRestPercent { get; set; }
        public int MAHealCombatPercent { get; set; }
        public int MARunIfBelowPercent { get; set; }
        public int MABlessIfAbovePercent { get; set; }
        public bool UseMeditate { get; set; }
        public bool MeditateBeforeResting { get; set; }
        public string PreRestCommand { get; set; }
        public string PostRestCommand { get; set; }
        public Guid? HealSpellID { get; set; }
        public string NormalAttackCommand { get; set; }
        public Guid? AttackSpellID { get; set; }
        public bool RunBackWhenHealedRested { get; set; }
        public Guid? BlessSpell1ID { get; set; }
        public bool BlessSpell1Party { get; set; }
        public Guid? BlessSpell2ID { get; set; }
        public bool BlessSpell2Party { get; set; }
        public Guid? BlessSpell3ID { get; set; }
        public bool BlessSpell3Party { get; set; }
        public Guid? BlessSpell4ID { get; set; }
        public bool BlessSpell4Party { get; set; }
        public Guid? BlessSpell5ID { get; set; }
        public bool BlessSpell5Party { get; set; }
        public Guid? PartyMinorHealSpellID { get; set; }
        public int PartyMinorHealPercent { get; set; }
        public Guid? PartyMajorHealSpellID { get; set; }
        public int PartyMajorHealPercent { get; set; }
        public int RunicCashActionID { get; set; }
        public int PlatinumCashActionID { get; set; }
        public int GoldCashActionID { get; set; }
        public int SilverCashActionID { get; set; }
        public int CopperCashActionID { get; set; }
        public int CashEncumbranceLimit { get; set; }
        public bool CashDropSmallerForLarger { get; set; }
        public int PartyWaitIfBelowPercent { get; set; }
        public bool PartyAttackLast { get; set; }
        public bool EnableOfflineScripting { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // The base call runs first, then all data loads before the first awaited render
            // completes.
            await ShowDialog();
        }

        /// <summary>
        /// Re-renders only when the tab actually changes; clicking the current tab does nothing.
        /// InvokeAsync runs StateHasChanged on the renderer's context.
        /// </summary>
        private async Task ClickTab(TabChoice tabChoice)
        {
            if (tabChoice != CurrentTab)
            {
                CurrentTab = tabChoice;
                await InvokeAsync(StateHasChanged);
            }
        }

        protected async Task SaveChanges()
        {
            // Copies each bound property onto its DTO field; a few names differ, e.g.
            // CashEncumbranceLimit goes to AICashPickupEncumbranceLimit and EnableOfflineScripting
            // to AIOfflineScriptingEnabled. Bless spells are left out here and filled by
            // PrepareSaveBlessSpells.
            var aiSettings = new WebMUD.Core.Shared.AISettings
            {
                AIHPRestMaxPercent = HPRestMaxPercent,
                AIHPRestIfBelowPercent = HPRestIfBelowPercent,
                AIHPHealCombatPercent = HPHealCombatPercent,
                AIHPHealRestPercent = HPHealRestPercent,
                AIHPRunIfBelowPercent = HPRunIfBelowPercent,
                AIHPHangIfBelowPercent = HPHangIfBelowPercent,

                AIMARestMaxPercent = MARestMaxPercent,
                AIMARestIfBelowPercent = MARestIfBelowPercent,
                AIMAHealRestPercent = MAHealRestPercent,
                AIMAHealCombatPercent = MAHealCombatPercent,
                AIMARunIfBelowPercent = MARunIfBelowPercent,
                AIMABlessIfAbovePercent = MABlessIfAbovePercent,
                AIUseMeditate = UseMeditate,
                AIMeditateBeforeResting = MeditateBeforeResting,

                AIAttackSpellID = AttackSpellID,
                AIHealSpellID = HealSpellID,
                AIAttackCommand = NormalAttackCommand,
                AIPreRestCommand = PreRestCommand,
                AIPostRestCommand = PostRestCommand,
                AIRunBackWhenHealedRested = RunBackWhenHealedRested,

                AIPartyMinorHealSpellID = PartyMinorHealSpellID,
                AIPartyMinorHealPercent = PartyMinorHealPercent,
                AIPartyMajorHealSpellID = PartyMajorHealSpellID,
                AIPartyMajorHealPercent = PartyMajorHealPercent,
                AIPartyWaitIfBelowPercent = PartyWaitIfBelowPercent,

                AIRunicCashActionID = RunicCashActionID,
                AIPlatinumCashActionID = PlatinumCashActionID,
                AIGoldCashActionID = GoldCashActionID,
                AISilverCashActionID = SilverCashActionID,
                AICopperCashActionID = CopperCashActionID,
                AICashPickupEncumbranceLimit = CashEncumbranceLimit,
                AICashDropSmallerForLarger = CashDropSmallerForLarger,

                AIPartyAttackLast = PartyAttackLast,

                AIOfflineScriptingEnabled = EnableOfflineScripting
            };

            PrepareSaveBlessSpells(aiSettings);

            // The save is awaited before closing, so an exception from it leaves the modal open
            // and skips the Ok result.
            await Realm.SaveAISettings(aiSettings);

            await BlazoredModal.CloseAsync(Blazored.Modal.Services.ModalResult.Ok());
        }

        public List<PlayerAIBlessSpell> BuffSpells { get; set; } = new List<PlayerAIBlessSpell>();

        /// <summary>
        /// An empty slot adds nothing, and the priority is the slot number rather than a position
        /// in the list. For example, slots 1 and 3 set with 2 empty produces entries with
        /// priorities 1 and 3.
        /// </summary>
        private void AddBlessSpell(Guid? spellID, int priority, bool partyBless, ref WebMUD.Core.Shared.AISettings aiSettings)
        {
            if (spellID != null)
                aiSettings.AIBlessSpells.Add(new AIBlessSpell
                {
                    SpellID = spellID.Value,
                    BlessPriority = priority,
                    PartyBless = partyBless
                });
        }
        private void PrepareSaveBlessSpells(WebMUD.Core.Shared.AISettings aiSettings)
        {
            // A new list replaces whatever the DTO held, so the saved bless spells come only from
            // the five slots.
            aiSettings.AIBlessSpells = new List<AIBlessSpell>();

            AddBlessSpell(BlessSpell1ID, 1, BlessSpell1Party, ref aiSettings);
            AddBlessSpell(BlessSpell2ID, 2, BlessSpell2Party, ref aiSettings);
            AddBlessSpell(BlessSpell3ID, 3, BlessSpell3Party, ref aiSettings);
            AddBlessSpell(BlessSpell4ID, 4, BlessSpell4Party, ref aiSettings);
            AddBlessSpell(BlessSpell5ID, 5, BlessSpell5Party, ref aiSettings);
        }

        /// <summary>
        /// Closes the modal with a cancelled result, leaving the server settings unchanged.
        /// </summary>
        public async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        public async Task ShowDialog()
        {
            // Known spells are loaded before the settings, and a single re-render follows once
            // both are in place.
            await LoadKnownSpells();

            await LoadSettings();

            await InvokeAsync(StateHasChanged);
        }

        protected async Task LoadSettings()
        {
            // Fetches the stored settings for this character; the values below overwrite every
            // bound property except the five bless slots, whose update is done by
            // LoadBlessSpellSettings.
            var aiSettings = await Http.GetFromJsonAsync<WebMUD.Core.Shared.AISettings>($"AI/GetPlayerAISettings/{Realm.PlayerCharacterID}");

            RealmID = RealmID;
            PlayerName = Realm.FirstName;
            RealmName = Realm.RealmName;

            HPRestMaxPercent = aiSettings.AIHPRestMaxPercent;
            HPRestIfBelowPercent = aiSettings.AIHPRestIfBelowPercent;
            HPHealRestPercent = aiSettings.AIHPHealRestPercent;
            HPHealCombatPercent = aiSettings.AIHPHealCombatPercent;
            HPRunIfBelowPercent = aiSettings.AIHPRunIfBelowPercent;
            HPHangIfBelowPercent = aiSettings.AIHPHangIfBelowPercent;

            MARestMaxPercent = aiSettings.AIMARestMaxPercent;
            MARestIfBelowPercent = aiSettings.AIMARestIfBelowPercent;
            MAHealRestPercent = aiSettings.AIMAHealRestPercent;
            MAHealCombatPercent = aiSettings.AIMAHealCombatPercent;
            MARunIfBelowPercent = aiSettings.AIMARunIfBelowPercent;
            MABlessIfAbovePercent = aiSettings.AIMABlessIfAbovePercent;
            UseMeditate = aiSettings.AIUseMeditate;
            MeditateBeforeResting = aiSettings.AIMeditateBeforeResting;

            PreRestCommand = aiSettings.AIPreRestCommand;
            PostRestCommand = aiSettings.AIPostRestCommand;

            NormalAttackCommand = aiSettings.AIAttackCommand;
            AttackSpellID = aiSettings.AIAttackSpellID;
            HealSpellID = aiSettings.AIHealSpellID;
            RunBackWhenHealedRested = aiSettings.AIRunBackWhenHealedRested;

            LoadBlessSpellSettings(aiSettings);

            PartyMinorHealSpellID = aiSettings.AIPartyMinorHealSpellID;
            PartyMinorHealPercent = aiSettings.AIPartyMinorHealPercent;
            PartyMajorHealSpellID = aiSettings.AIPartyMajorHealSpellID;
            PartyMajorHealPercent = aiSettings.AIPartyMajorHealPercent;
            PartyWaitIfBelowPercent = aiSettings.AIPartyWaitIfBelowPercent;

            RunicCashActionID = aiSettings.AIRunicCashActionID;
            PlatinumCashActionID = aiSettings.AIPlatinumCashActionID;
            GoldCashActionID = aiSettings.AIGoldCashActionID;
            SilverCashActionID = aiSettings.AISilverCashActionID;
            CopperCashActionID = aiSettings.AICopperCashActionID;
            CashEncumbranceLimit = aiSettings.AICashPickupEncumbranceLimit;
            CashDropSmallerForLarger = aiSettings.AICashDropSmallerForLarger;

            PartyAttackLast = aiSettings.AIPartyAttackLast;

            EnableOfflineScripting = aiSettings.AIOfflineScriptingEnabled;
        }

        /// <summary>
        /// Maps the stored bless spells back onto the five slots by sorted position, not by stored
        /// priority. Continuing the example, priorities 1 and 3 reload into slots 1 and 2, so gaps
        /// close up after a save and reload.
        /// </summary>
        private void LoadBlessSpellSettings(WebMUD.Core.Shared.AISettings aiSettings)
        {
            (Guid?, bool) GetValue(AIBlessSpell blessSpell)
            {
                // A null entry yields an empty slot: no spell ID and party bless off.
                if (blessSpell != null)
                {
                    return (blessSpell.SpellID, blessSpell.PartyBless);
                }
                else
                {
                    return (default, false);
                }
            }

            // Ordering by BlessPriority makes the lowest priority fill slot 1; OrderBy keeps equal
            // priorities in their stored order.
            var blessSpells = aiSettings.AIBlessSpells.OrderBy(x => x.BlessPriority).ToList();

            // The switch has cases only for indexes 0 to 4, so entries beyond the fifth are
            // ignored. When fewer than five exist, the remaining slots keep their current values.
            for (var i = 0; i < blessSpells.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        (BlessSpell1ID, BlessSpell1Party) = GetValue(i < blessSpells.Count ? blessSpells[i] : default);
                        break;

                    case 1:
                        (BlessSpell2ID, BlessSpell2Party) = GetValue(i < blessSpells.Count ? blessSpells[i] : default);
                        break;

                    case 2:
                        (BlessSpell3ID, BlessSpell3Party) = GetValue(i < blessSpells.Count ? blessSpells[i] : default);
                        break;

                    case 3:
                        (BlessSpell4ID, BlessSpell4Party) = GetValue(i < blessSpells.Count ? blessSpells[i] : default);
                        break;

                    case 4:
                        (BlessSpell5ID, BlessSpell5Party) = GetValue(i < blessSpells.Count ? blessSpells[i] : default);
                        break;
                }
            }

        }

        public List<SpellDetails> KnownCombatSpells { get; set; } = new();
        public List<SpellDetails> KnownHealSpells { get; set; } = new();
        public List<SpellDetails> KnownBuffSpells { get; set; } = new();

        /// <summary>
        /// Fetches every spell the character knows in one call and filters it three ways for the
        /// dropdowns.
        /// </summary>
        protected async Task LoadKnownSpells()
        {
            var allPlayerSpells = (await Http.GetFromJsonAsync<SpellDetails[]>($"AI/GetPlayerKnownSpells/{Realm.PlayerCharacterID}")).ToList();

            // Combat spells are CombatSpell types carrying an attack-roll ability (normal, spell,
            // physical or ranged) either directly or on any of their effects. Distinct drops
            // repeated entries by SpellDetails equality.
            KnownCombatSpells = allPlayerSpells.Where(x => x.TypeOfSpell == TypeOfSpell.CombatSpell && (x.Abilities.Any(y => y.AbilityID == (int)AbilityType.NormalAttackRoll || y.AbilityID == (int)AbilityType.SpellAttackRoll || y.AbilityID == (int)AbilityType.PhysicalAttackRoll || y.AbilityID == (int)AbilityType.RangedAttackRoll) || x.Effects.Any(y => y.Abilities.Any(z => z.AbilityID == (int)AbilityType.NormalAttackRoll || z.AbilityID == (int)AbilityType.SpellAttackRoll || z.AbilityID == (int)AbilityType.PhysicalAttackRoll || z.AbilityID == (int)AbilityType.RangedAttackRoll)))).Distinct().ToList();
            // Heal spells are BuffSpell types whose abilities or effect abilities include
            // HPRegenStat.
            KnownHealSpells = allPlayerSpells.Where(x => x.TypeOfSpell == TypeOfSpell.BuffSpell && (x.Abilities.Any(y => y.AbilityID == (int)AbilityType.HPRegenStat) || x.Effects.Any(y => y.Abilities.Any(z => z.AbilityID == (int)AbilityType.HPRegenStat)))).Distinct().ToList();
            // Buff spells are any BuffSpell with a positive Duration, so a lasting regeneration
            // spell appears in both this list and the heal list. No Distinct is applied here.
            KnownBuffSpells = allPlayerSpells.Where(x => x.TypeOfSpell == TypeOfSpell.BuffSpell && x.Duration > 0).ToList();
        }
    }
}
