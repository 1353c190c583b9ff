/*
 * Loads all game parameters from one UTF-8 JSON document and serves them by id. The constructor
 * parses the stream into a JObject, reads the version, the languages and the localization tables,
 * and selects the first supported language. It then deserializes each template list into a
 * TemplateTable and finally reads the required settings objects. A shared serializer carries a
 * GameDataConverter bound to this instance. Load registers a resolver for each type in
 * TemplateTypes as its table is built, so an id can only be resolved for lists already read. The
 * getters delegate to the tables, and the current language decides what GetText returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Evrino.MadDogs.Fundamental;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evrino.MadDogs.GameParameters
{
    public partial class GameData
    {
        /// <summary>
        /// Template types that get a resolver when loaded, and so can be looked up by id through
        /// Resolve. Each of them is loaded with a string key; the (TKey)(object)id cast in Load
        /// only succeeds when TKey is string.
        /// </summary>
        private static readonly HashSet<Type> TemplateTypes = new HashSet<Type>
        {
            typeof(ItemTemplate), typeof(AbilityTemplate), typeof(WeaponTemplate), typeof(WeaponModificationTemplate),
            typeof(UtilityItemTemplate), typeof(TalentTemplate), typeof(CarTemplate), typeof(PlaycardTemplate),
            typeof(CaseTemplate), typeof(StuffTemplate), typeof(MapTemplate), typeof(MissionTemplate), typeof(RouletteBet)
        };

        /// <summary>
        /// Filled by Load in load order; Resolve fails for a type whose list has not been read yet.
        /// </summary>
        private readonly Dictionary<Type, Func<string, object>> resolvers = new Dictionary<Type, Func<string, object>>();
        /// <summary>
        /// Maps each language code to a table of string id to text, as read from the Localization
        /// key.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> localization;
        private readonly ReadOnlyCollection<LocalizationString> adviceStrings;
        private readonly ReadOnlyCollection<Tax> taxes;
        private readonly TemplateTable<string, ItemTemplate> items;
        private readonly TemplateTable<string, AbilityTemplate> abilities;
        private readonly TemplateTable<string, WeaponTemplate> weapons;
        private readonly TemplateTable<string, WeaponModificationTemplate> weaponModifications;
        private readonly TemplateTable<string, UtilityItemTemplate> utilityItems;
        private readonly TemplateTable<string, TalentTemplate> talents;
        private readonly TemplateTable<string, CarTemplate> cars;
        private readonly TemplateTable<string, PlaycardTemplate> playcards;
        private readonly TemplateTable<string, CaseTemplate> cases;
        private readonly TemplateTable<string, StuffTemplate> stuff;
        private readonly TemplateTable<string, MissionTemplate> missions;
        private readonly TemplateTable<string, StatusEffects> statusEffects;
        private readonly TemplateTable<string, Dialogues> dialogues;
        private readonly TemplateTable<int, ShopLot> shopLots;
        private readonly TemplateTable<string, Purchases> purchases;
        private readonly TemplateTable<string, RouletteBet> rouletteBets;
        private readonly TemplateTable<string, DailyQuest> dailyQuests;
        private readonly TemplateTable<int, RaidMissionBackstory> raidMissionBackstories;
        private readonly TemplateTable<string, ClanLocationTemplate> clanLocations;
        private readonly TemplateTable<string, BackgroundTemplate> backgrounds;
        private readonly TemplateTable<int, LevelTemplate> levels;
        private readonly TemplateTable<int, PlaycardLevelTemplate> playcardLevels;
        private readonly TemplateTable<int, WeaponLevelTemplate> weaponLevels;
        private readonly TemplateTable<int, TalentTrainingTemplate> talentTrainings;
        /// <summary>
        /// Points at one language's table in localization. SetLanguage sets it, first during
        /// construction, and GetText and HasLocalizationString read it.
        /// </summary>
        private Dictionary<string, string> currentStrings;

        /// <summary>
        /// The stream must hold JSON whose root is an object; JObject.Load throws on any other
        /// content.
        /// </summary>
        public GameData(Stream stream, Format format = Format.Flat)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (format != Format.Flat)
            {
                throw new ArgumentOutOfRangeException("format", format, null);
            }

            JObject root;
            // The reader detects a byte order mark and leaves the caller's stream open, so the
            // caller still owns the stream and must dispose it.
            using (var reader = new JsonTextReader(new StreamReader(stream, Encoding.UTF8, true, 4096, true)))
            {
                // Date-like strings stay strings in the JObject instead of being turned into
                // DateTime values.
                reader.DateParseHandling = DateParseHandling.None;
                root = JObject.Load(reader);
            }

            // One serializer is used for all lists and settings. It allows private parameterless
            // constructors, replaces existing objects rather than reusing them, and throws on a
            // JSON property with no matching member. The GameDataConverter receives this instance
            // while the instance is still only partly built.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = new OptInContractResolver(),
                Converters = { new GameDataConverter(this) },
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                MissingMemberHandling = MissingMemberHandling.Error
            });

            // Version parsing throws on a malformed string. A missing or null key throws
            // InvalidDataException through Required.
            this.Version = new Version(Required(root, "Version").Value<string>());
            this.SupportedLanguages = Required(root, "SupportedLanguages").ToObject<List<string>>().AsReadOnly();
            this.localization = Required(root, "Localization").ToObject<Dictionary<string, Dictionary<string, string>>>();
            // Every supported language must have a localization table. Extra tables for
            // unsupported languages are allowed, but SetLanguage cannot select them.
            foreach (var language in this.SupportedLanguages)
            {
                if (!this.localization.ContainsKey(language))
                {
                    throw new InvalidDataException("No localization for the supported language " + language + ".");
                }
            }

            // The first supported language is the default; an empty list fails here with
            // ArgumentOutOfRangeException. Because it is set before any list is read,
            // currentStrings is already filled while the rest of the data loads.
            this.SetLanguage(this.SupportedLanguages[0]);
            this.CellLegend = Required(root, "CellLegend").ToObject<Dictionary<char, CellState>>();
            // Absent lists, here and in Load, read as empty lists. Only the keys read through
            // Required or ReadRequired are mandatory.
            this.adviceStrings = ReadList<LocalizationString>(root, "AdviceStrings", serializer).AsReadOnly();

            // Order matters here. Each Load registers its resolver only after its list is read, so
            // a template can only reference, by id, the template types loaded on earlier lines.
            this.items = this.Load<string, ItemTemplate>(root, "Items", serializer, t => t.Id);
            this.abilities = this.Load<string, AbilityTemplate>(root, "Abilities", serializer, t => t.Id);
            this.weapons = this.Load<string, WeaponTemplate>(root, "Weapons", serializer, t => t.Id);
            this.weaponModifications = this.Load<string, WeaponModificationTemplate>(root, "WeaponModifications", serializer, t => t.Id);
            this.utilityItems = this.Load<string, UtilityItemTemplate>(root, "UtilityItems", serializer, t => t.Id);
            this.talents = this.Load<string, TalentTemplate>(root, "Talents", serializer, t => t.Id);
            this.cars = this.Load<string, CarTemplate>(root, "Cars", serializer, t => t.Id);
            this.playcards = this.Load<string, PlaycardTemplate>(root, "Playcards", serializer, t => t.Id);
            this.cases = this.Load<string, CaseTemplate>(root, "Cases", serializer, t => t.Id);
            this.stuff = this.Load<string, StuffTemplate>(root, "Stuff", serializer, t => t.Id);
            // The map table is not kept, but loading it still registers the MapTemplate resolver
            // for later references by id.
            this.Load<string, MapTemplate>(root, "Maps", serializer, t => t.Id);
            this.missions = this.Load<string, MissionTemplate>(root, "Missions", serializer, t => t.Id);
            this.statusEffects = this.Load<string, StatusEffects>(root, "StatusEffects", serializer, t => t.Id);
            this.dialogues = this.Load<string, Dialogues>(root, "Dialogues", serializer, t => t.Id);
            this.shopLots = this.Load<int, ShopLot>(root, "ShopLots", serializer, t => t.Id);
            this.purchases = this.Load<string, Purchases>(root, "Purchases", serializer, t => t.Id);
            this.taxes = ReadList<Tax>(root, "Taxes", serializer).AsReadOnly();
            this.rouletteBets = this.Load<string, RouletteBet>(root, "RouletteBets", serializer, t => t.Id);
            this.dailyQuests = this.Load<string, DailyQuest>(root, "DailyQuests", serializer, t => t.Id);
            this.raidMissionBackstories = this.Load<int, RaidMissionBackstory>(root, "RaidMissionBackstories", serializer, t => t.Id);
            this.clanLocations = this.Load<string, ClanLocationTemplate>(root, "ClanLocations", serializer, t => t.Id);
            this.backgrounds = this.Load<string, BackgroundTemplate>(root, "Backgrounds", serializer, t => t.Id);
            // The level tables are keyed by their level number, and talent trainings by talent
            // number, rather than by an id.
            this.levels = this.Load<int, LevelTemplate>(root, "Levels", serializer, t => t.Level);
            this.playcardLevels = this.Load<int, PlaycardLevelTemplate>(root, "PlaycardLevels", serializer, t => t.Level);
            this.weaponLevels = this.Load<int, WeaponLevelTemplate>(root, "WeaponLevels", serializer, t => t.Level);
            this.talentTrainings = this.Load<int, TalentTrainingTemplate>(root, "TalentTrainings", serializer, t => t.TalentNumber);

            // The settings objects are read last, after every template resolver is registered, and
            // each of their keys must be present.
            this.Items = ReadRequired<ItemsSettings>(root, "ItemsSettings", serializer);
            this.ItemsAndDrop = ReadRequired<ItemsAndDropSettings>(root, "ItemsAndDrop", serializer);
            this.Global = ReadRequired<GlobalGameSettings>(root, "Global", serializer);
            this.BattleSettings = ReadRequired<BattleSettings>(root, "BattleSettings", serializer);
            this.CaseSettings = ReadRequired<CaseSettings>(root, "CaseSettings", serializer);
            this.CasinoSettings = ReadRequired<CasinoSettings>(root, "CasinoSettings", serializer);
            this.ClanSettings = ReadRequired<ClanSettings>(root, "ClanSettings", serializer);
            this.DailyQuestSettings = ReadRequired<DailyQuestSettings>(root, "DailyQuestSettings", serializer);
            this.RaidMissionSettings = ReadRequired<RaidMissionSettings>(root, "RaidMissionSettings", serializer);
            this.WeaponModificationsSettings = ReadRequired<WeaponModificationsSettings>(root, "WeaponModificationsSettings", serializer);
            this.ShopSettings = ReadRequired<ShopSettings>(root, "ShopSettings", serializer);
            this.Stuff = ReadRequired<StuffSettings>(root, "StuffSettings", serializer);
            this.TutorialBattleHintsSequence = ReadRequired<TutorialBattleHintsSequence>(root, "TutorialBattleHintsSequence", serializer);
            // Created last, once the language and all tables are in place.
            this.LocalizationStrings = new LocalizationStringsGetter(this);
        }

        /// <summary>
        /// The constructor accepts only Flat.
        /// </summary>
        public enum Format
        {
            Flat
        }

        public static class Languages
        {
            public const string ru_RU = "ru-RU";
            public const string en_US = "en-US";
        }

        public Version Version { get; private set; }

        public ReadOnlyCollection<string> SupportedLanguages { get; private set; }

        public LocalizationStringsGetter LocalizationStrings { get; private set; }

        public ItemsSettings Items { get; private set; }

        public ItemsAndDropSettings ItemsAndDrop { get; private set; }

        public GlobalGameSettings Global { get; private set; }

        public BattleSettings BattleSettings { get; private set; }

        public CaseSettings CaseSettings { get; private set; }

        public CasinoSettings CasinoSettings { get; private set; }

        public ClanSettings ClanSettings { get; private set; }

        public DailyQuestSettings DailyQuestSettings { get; private set; }

        public RaidMissionSettings RaidMissionSettings { get; private set; }

        public WeaponModificationsSettings WeaponModificationsSettings { get; private set; }

        public ShopSettings ShopSettings { get; private set; }

        public StuffSettings Stuff { get; private set; }

        public TutorialBattleHintsSequence TutorialBattleHintsSequence { get; private set; }

        /// <summary>
        /// Maps single characters to CellState values, read from the required CellLegend key.
        /// </summary>
        internal Dictionary<char, CellState> CellLegend { get; private set; }

        public void SetLanguage(string language)
        {
            Dictionary<string, string> strings;
            // The language must be both listed as supported and present in localization. A null or
            // unknown value throws ArgumentOutOfRangeException and leaves the current language
            // unchanged.
            if (language == null || !this.SupportedLanguages.Contains(language) || !this.localization.TryGetValue(language, out strings))
            {
                throw new ArgumentOutOfRangeException("language", language, "The language is not supported.");
            }

            // Later calls to GetText and HasLocalizationString read the new table.
            this.currentStrings = strings;
        }

        public bool HasLocalizationString(string id)
        {
            // Checks only the current language's table; a null id gives false.
            return id != null && this.currentStrings.ContainsKey(id);
        }

        public LocalizationString GetLocalizationString(string id)
        {
            // Builds a new LocalizationString for the id, tied to this GameData, on each call.
            return new LocalizationString(id, this);
        }

        public IList<LocalizationString> GetAdviceStrings(bool copy = true)
        {
            // With copy = true the caller gets a fresh mutable list. With copy = false the caller
            // gets the shared read-only collection, whose IList writes throw
            // NotSupportedException.
            return copy ? new List<LocalizationString>(this.adviceStrings) : (IList<LocalizationString>)this.adviceStrings;
        }

        public ItemTemplate GetItemTemplate(string id)
        {
            return this.items.Get(id);
        }

        public AbilityTemplate GetAbilityTemplate(string id)
        {
            return this.abilities.Get(id);
        }

        public WeaponTemplate GetWeaponTemplate(string id)
        {
            return this.weapons.Get(id);
        }

        public bool HasWeaponTemplate(string id)
        {
            return this.weapons.Has(id);
        }

        public IList<WeaponTemplate> GetWeaponTemplates(bool copy = true)
        {
            return this.weapons.List(copy);
        }

        public WeaponModificationTemplate GetWeaponModificationTemplate(string id)
        {
            return this.weaponModifications.Get(id);
        }

        public IList<WeaponModificationTemplate> GetWeaponModificationTemplates(bool copy = true)
        {
            return this.weaponModifications.List(copy);
        }

        public UtilityItemTemplate GetUtilityItemTemplate(string id)
        {
            return this.utilityItems.Get(id);
        }

        public UtilityItemTemplate FindUtilityItemTemplate(string id)
        {
            return this.utilityItems.Find(id);
        }

        public IList<UtilityItemTemplate> GetUtilityItemTemplates(bool copy = true)
        {
            return this.utilityItems.List(copy);
        }

        public TalentTemplate GetTalentTemplate(string id)
        {
            return this.talents.Get(id);
        }

        public bool HasTalentTemplate(string id)
        {
            return this.talents.Has(id);
        }

        public IList<TalentTemplate> GetTalentTemplates(bool copy = true)
        {
            return this.talents.List(copy);
        }

        public CarTemplate GetCarTemplate(string id)
        {
            return this.cars.Get(id);
        }

        public bool HasCarTemplate(string id)
        {
            return this.cars.Has(id);
        }

        public IList<CarTemplate> GetCarTemplates(bool copy = true)
        {
            return this.cars.List(copy);
        }

        public PlaycardTemplate GetPlaycardTemplate(string id)
        {
            return this.playcards.Get(id);
        }

        public bool HasPlaycardTemplate(string id)
        {
            return this.playcards.Has(id);
        }

        public IList<PlaycardTemplate> GetPlaycardTemplates(bool copy = true)
        {
            return this.playcards.List(copy);
        }

        public CaseTemplate GetCaseTemplate(string id)
        {
            return this.cases.Get(id);
        }

        public CaseTemplate FindCaseTemplate(string id)
        {
            return this.cases.Find(id);
        }

        public bool HasCaseTemplate(string id)
        {
            return this.cases.Has(id);
        }

        public StuffTemplate GetStuffTemplate(string id)
        {
            return this.stuff.Get(id);
        }

        public MissionTemplate GetMissionTemplate(string id)
        {
            return this.missions.Get(id);
        }

        public IList<MissionTemplate> GetMissionTemplates(bool copy = true)
        {
            return this.missions.List(copy);
        }

        public StatusEffects GetStatusEffects(string id)
        {
            return this.statusEffects.Get(id);
        }

        public bool HasStatusEffects(string id)
        {
            return this.statusEffects.Has(id);
        }

        public Dialogues GetDialogues(string id)
        {
            return this.dialogues.Get(id);
        }

        public Dialogues FindDialogues(string id)
        {
            return this.dialogues.Find(id);
        }

        public ShopLot GetShopLot(int id)
        {
            return this.shopLots.Get(id);
        }

        public IList<ShopLot> GetShopLots(bool copy = true)
        {
            return this.shopLots.List(copy);
        }

        public IList<Purchases> GetPurchases(bool copy = true)
        {
            return this.purchases.List(copy);
        }

        public IList<Tax> GetTaxes()
        {
            // Returns the shared read-only collection; this getter has no copy option.
            return this.taxes;
        }

        public RouletteBet GetRouletteBet(string id)
        {
            return this.rouletteBets.Get(id);
        }

        public DailyQuest GetDailyQuest(string id)
        {
            return this.dailyQuests.Get(id);
        }

        public IList<DailyQuest> GetDailyQuests(bool copy = true)
        {
            return this.dailyQuests.List(copy);
        }

        public RaidMissionBackstory GetRaidMissionBackstory(int id)
        {
            return this.raidMissionBackstories.Get(id);
        }

        public IList<RaidMissionBackstory> GetRaidMissionBackstories(bool copy = true)
        {
            return this.raidMissionBackstories.List(copy);
        }

        public IList<ClanLocation> GetClanLocations(bool copy = true)
        {
            // A new ClanLocation list is built on every call; copy = false only wraps it as
            // read-only.
            var locations = this.clanLocations.All.Select(l => l.ToClanLocation()).ToList();
            return copy ? (IList<ClanLocation>)locations : locations.AsReadOnly();
        }

        public BackgroundTemplate GetBackgroundTemplate(string id)
        {
            return this.backgrounds.Get(id);
        }

        public LevelTemplate GetLevelTemplate(int level)
        {
            return this.levels.Get(level);
        }

        public PlaycardLevelTemplate GetPlaycardLevelTemplate(int level)
        {
            return this.playcardLevels.Get(level);
        }

        public PlaycardLevelTemplate FindPlaycardLevelTemplate(int level)
        {
            return this.playcardLevels.Find(level);
        }

        public WeaponLevelTemplate FindWeaponLevelTemplate(int level)
        {
            return this.weaponLevels.Find(level);
        }

        public TalentTrainingTemplate GetTalentTrainingTemplate(int talentNumber)
        {
            return this.talentTrainings.Get(talentNumber);
        }

        internal static bool IsTemplateType(Type type)
        {
            // True for the types that Resolve can serve once their list is loaded.
            return TemplateTypes.Contains(type);
        }

        internal string GetText(string id)
        {
            string text;
            // Falls back to the id itself when the current language has no text for it; a null id
            // returns null.
            return id != null && this.currentStrings.TryGetValue(id, out text) ? text : id;
        }

        internal object Resolve(Type type, string id)
        {
            Func<string, object> resolve;
            // A missing resolver means the referenced type is either not in TemplateTypes or not
            // loaded yet. Both cases throw InvalidDataException.
            if (!this.resolvers.TryGetValue(type, out resolve))
            {
                throw new InvalidDataException(type.Name + " '" + id + "' is referenced before the " + type.Name + " list is read.");
            }

            return resolve(id);
        }

        private static JToken Required(JObject root, string key)
        {
            var token = root[key];
            // A key that is absent and a key that is explicitly null both count as missing.
            if (token == null || token.Type == JTokenType.Null)
            {
                throw new InvalidDataException("The game data has no '" + key + "'.");
            }

            return token;
        }

        private static List<T> ReadList<T>(JObject root, string key, JsonSerializer serializer)
        {
            var token = root[key];
            // An absent key yields an empty list rather than an error.
            return token == null ? new List<T>() : token.ToObject<List<T>>(serializer);
        }

        private static T ReadRequired<T>(JObject root, string key, JsonSerializer serializer)
        {
            // A missing or null key throws before deserialization starts.
            return Required(root, key).ToObject<T>(serializer);
        }

        /// <summary>
        /// Reads a list, indexes it by templateKey and, for template types, registers a resolver.
        /// The table is returned even when the caller discards it.
        /// </summary>
        private TemplateTable<TKey, T> Load<TKey, T>(JObject root, string key, JsonSerializer serializer, Func<T, TKey> templateKey)
            where T : class
        {
            // The table is named after the template type, for example "ItemTemplate".
            var table = new TemplateTable<TKey, T>(typeof(T).Name, ReadList<T>(root, key, serializer), templateKey);
            if (TemplateTypes.Contains(typeof(T)))
            {
                // The resolver captures this table, so lookups by id reach the same table the
                // getter methods use. Adding a second resolver for the same type throws
                // ArgumentException from Dictionary.Add.
                this.resolvers.Add(typeof(T), id => table.Get((TKey)(object)id));
            }

            return table;
        }
    }
}
