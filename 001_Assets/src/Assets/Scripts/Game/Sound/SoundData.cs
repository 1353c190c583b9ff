/*
 * Loads the whole sound configuration from one JSON stream and serves its documents by type and
 * id. The constructor reads a Collections object that maps each known root type name to an array
 * of documents. It deserializes them strictly, indexes the top-level ones by id, and collects
 * every nested document as well. It then calls each document's non-public Initialize with a
 * resolver over that index, marks every document read-only, and picks the single VolumeSettings
 * and GlobalSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Assets.Scripts.Game.Sound;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class SoundData
{
    /// <summary>
    /// Serves both as the list of allowed collection names and as the load order; a collection name
    /// must equal one of these type names exactly.
    /// </summary>
    private static readonly Type[] RootTypes =
    {
        typeof(VolumeSettings), typeof(GlobalSettings), typeof(UiAction), typeof(UiScreenSound), typeof(UiSpeech),
        typeof(Ui), typeof(Music), typeof(Ambient), typeof(Animations), typeof(Hits), typeof(WeaponShoot), typeof(Speech),
        typeof(AudioClipUi), typeof(AudioClipMusic), typeof(AudioClipAmbient), typeof(AudioClipAnimations),
        typeof(AudioClipHits), typeof(AudioClipWeaponShot), typeof(AudioClipSpeech),
        typeof(AudioSourcePrefabUi), typeof(AudioSourcePrefabMusic), typeof(AudioSourcePrefabAmbient),
        typeof(AudioSourcePrefabAnimations), typeof(AudioSourcePrefabHits), typeof(AudioSourcePrefabWeaponShot),
        typeof(AudioSourcePrefabSpeech)
    };

    /// <summary>
    /// Top-level documents keyed first by type name, then by id. Every root type gets an entry even
    /// when its collection is absent, so looking up a known type name never misses the outer key.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, Document>> rootDocuments = new Dictionary<string, Dictionary<string, Document>>();
    /// <summary>
    /// Every document, nested ones included, in the order they were met; the Initialize and
    /// read-only passes walk this list.
    /// </summary>
    private readonly List<Document> allDocuments = new List<Document>();

    public SoundData(Stream stream)
    {
        if (stream == null) throw new ArgumentNullException("stream");

        JObject root;
        // The reader leaves the stream open for the caller, and it takes the encoding from a byte
        // order mark if one is present, otherwise UTF-8.
        using (var reader = new JsonTextReader(new StreamReader(stream, Encoding.UTF8, true, 4096, true)))
        {
            root = JObject.Load(reader);
        }
        var collections = root["Collections"] as JObject;
        if (collections == null) throw new InvalidDataException("The sound data has no 'Collections' object.");
        var unknown = collections.Properties().FirstOrDefault(p => RootTypes.All(t => t.Name != p.Name));
        if (unknown != null) throw new InvalidDataException("The sound data has an unknown collection '" + unknown.Name + "'.");

        // Any JSON property without a matching member fails the load instead of being ignored.
        var serializer = JsonSerializer.Create(new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error });
        foreach (var type in RootTypes)
        {
            var byId = new Dictionary<string, Document>(StringComparer.Ordinal);
            var items = collections[type.Name] as JArray;
            foreach (var item in items ?? new JArray())
            {
                var document = (Document)item.ToObject(type, serializer);
                // Add throws on a repeated id or a missing id, so a duplicate within one
                // collection fails the load.
                byId.Add((string)item["Id"], document);
                Collect(document);
            }
            this.rootDocuments.Add(type.Name, byId);
        }

        var resolver = new Func<string, object, Document>(this.Find);
        foreach (var document in this.allDocuments)
        {
            // Every document type must declare a non-public instance Initialize that takes the
            // resolver. It runs only after all collections are indexed, so references across
            // collections can resolve. DoNotWrapExceptions lets its errors surface as thrown
            // rather than wrapped.
            document.GetType()
                .GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Func<string, object, Document>) }, null)
                .Invoke(document, BindingFlags.DoNotWrapExceptions, null, new object[] { resolver }, null);
        }
        // Runs as a separate pass, so all initialization finishes before any document refuses
        // changes.
        foreach (var document in this.allDocuments)
        {
            document.SetReadOnly();
        }

        this.VolumeSettings = this.GetSingle<VolumeSettings>();
        this.GlobalSettings = this.GetSingle<GlobalSettings>();
    }

    public VolumeSettings VolumeSettings { get; private set; }

    public GlobalSettings GlobalSettings { get; private set; }

    public UiAction GetUiAction(string id)
    {
        return this.Get<UiAction>(id);
    }

    public bool HasUiScreenSound(string id)
    {
        // Unlike the Get methods, this returns false for a null id instead of throwing.
        return id != null && this.rootDocuments[typeof(UiScreenSound).Name].ContainsKey(id);
    }

    public UiScreenSound GetUiScreenSound(string id)
    {
        return this.Get<UiScreenSound>(id);
    }

    public Music GetMusic(string id)
    {
        return this.Get<Music>(id);
    }

    public Ambient GetAmbient(string id)
    {
        return this.Get<Ambient>(id);
    }

    public Animations GetAnimations(string id)
    {
        return this.Get<Animations>(id);
    }

    public Hits GetHits(string id)
    {
        return this.Get<Hits>(id);
    }

    public WeaponShoot GetWeaponShoot(string id)
    {
        return this.Get<WeaponShoot>(id);
    }

    public Speech GetSpeech(string id)
    {
        return this.Get<Speech>(id);
    }

    public ReadOnlyList<UiSpeech> GetUiSpeeches(bool getAllDocuments)
    {
        // With true the result also includes UiSpeech documents nested inside other documents;
        // with false it holds only the top-level UiSpeech collection.
        return new ReadOnlyList<UiSpeech>(getAllDocuments
            ? this.allDocuments.OfType<UiSpeech>()
            : this.rootDocuments[typeof(UiSpeech).Name].Values.Cast<UiSpeech>());
    }

    private T Get<T>(string id) where T : Document
    {
        if (id == null) throw new ArgumentNullException("id");

        var document = this.Find(typeof(T).Name, id) as T;
        if (document == null) throw new KeyNotFoundException(string.Format("The sound data has no {0} '{1}'.", typeof(T).Name, id));
        return document;
    }

    private T GetSingle<T>() where T : Document
    {
        var documents = this.rootDocuments[typeof(T).Name].Values;
        if (documents.Count != 1) throw new InvalidDataException(string.Format("The sound data must hold one {0}, it holds {1}.", typeof(T).Name, documents.Count));
        return (T)documents.First();
    }

    private Document Find(string typeName, object id)
    {
        Dictionary<string, Document> byId;
        Document document;
        // An unknown type, a null id or an id that is not present all give null; the id is matched
        // by its ToString, so the resolver may pass ids that are not strings.
        if (id == null || !this.rootDocuments.TryGetValue(typeName, out byId) || !byId.TryGetValue(id.ToString(), out document))
        {
            return null;
        }
        return document;
    }

    private void Collect(Document document)
    {
        this.allDocuments.Add(document);
        foreach (var property in document.GetType().GetProperties())
        {
            // Only DataMember properties whose value is a sequence of documents are walked, so
            // single nested documents and lists of references are not collected.
            var nested = property.IsDefined(typeof(DataMemberAttribute), false) ? property.GetValue(document) as IEnumerable<Document> : null;
            if (nested == null) continue;
            foreach (var child in nested)
            {
                Collect(child);
            }
        }
    }
}
