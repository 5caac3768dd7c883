// Stand-in for the FK engine's ITG interchange (a host program not available here): session, store and messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces
{
    public interface IInterchangeService
    {
        CBtDatabase BtDatabase { get; }

        CDocErrors CreateDocErrors();

        CPDokument CreateAndOpenDokument(string database);
    }

    internal class InterchangeService : IInterchangeService
    {
        public CBtDatabase BtDatabase { get; } = new CBtDatabase();

        internal CDocErrors Errors { get; private set; }

        public CDocErrors CreateDocErrors()
        {
            return Errors = new CDocErrors();
        }

        /// <param name="database">"&lt;yearId&gt;:BUFOR" or "&lt;yearId&gt;;BUFOR": the buffer of that year.</param>
        public CPDokument CreateAndOpenDokument(string database)
        {
            // Only the year before the first ':' or ';' is read and the rest is ignored, so
            // "7;BUFOR" and "7:ANY" both open year 7's buffer; a null or empty name gives an empty
            // year part, which fails to parse and throws.
            var yearPart = (database ?? string.Empty).Split(':', ';')[0];
            if (!int.TryParse(yearPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out int yearId))
            {
                throw new ArgumentException($"Nieprawidłowa baza dokumentu [{database}].", nameof(database));
            }

            return new CPDokument(this, yearId);
        }
    }

    public class CBtDatabase
    {
        public DateTime CurrentDate { get; set; } = DateTime.Today;
    }

    /// <summary>Engine messages of a session: text and type (1 = warning).</summary>
    public class CDocErrors : IDisposable
    {
        internal const int Warning = 1;

        private readonly List<KeyValuePair<string, int>> _messages = new List<KeyValuePair<string, int>>();

        public string this[int index] => _messages[index].Key;

        public int Count()
        {
            return _messages.Count;
        }

        public int Type(int index)
        {
            return _messages[index].Value;
        }

        public void Dispose()
        {
        }

        internal void Clear()
        {
            _messages.Clear();
        }

        internal void Add(string message, int type)
        {
            _messages.Add(new KeyValuePair<string, int>(message, type));
        }
    }

    /// <summary>One row of the engine (a document or one of its parts): fields by name, case-insensitive, and parts.</summary>
    internal sealed class ItgRow
    {
        // Field types as the module reads them; every other field is a string.
        private static readonly Dictionary<string, Type> _types = Types(
            (typeof(int), "id zrodlo rokid idrozrach numer kontrahent kontrahenttt kontrahentSprzedawcaLubNabywca tabela typkursu "
                + "mppFlags statusKsef pozycja rozbicie synt poz1 poz2 poz3 poz4 poz5 strona typrozb nrrozbkp zapisRownolegly "
                + "typopisu typ rodzaj rozliczenie transakcja ustawowe def oczek typabc pozNum ExtId"),
            (typeof(decimal), "kwota wkwota kwotaZRow kurs kwotaPozaRej saldoPoczRK saldoZapRK kwota_w kursWO rozliczonoWO stopa "
                + "podstawaRKP stawka brutto bruttoWaluta netto nettoWaluta vat vatWaluta dozaplaty Wartosc"),
            (typeof(DateTime), "datadok dataokr dataoper datawpr datawpl dataKor dataOdprawy terminPlatnosci dataZaplaty "
                + "dataWystawieniaKsef dataKPKW termin okres dataWS korektaOSS Data"),
            (typeof(bool), "zapisvat kontoRap zaliczka usluga ue nienaliczany"));

        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<ItgRow>> _parts = new Dictionary<string, List<ItgRow>>(StringComparer.OrdinalIgnoreCase);

        internal IEnumerable<KeyValuePair<string, List<ItgRow>>> Parts => _parts;

        internal static object EmptyValue(string name)
        {
            var type = TypeOf(name);
            return type == typeof(string) ? string.Empty : Activator.CreateInstance(type);
        }

        internal object Get(string name)
        {
            return _fields.TryGetValue(name, out var value) ? value : EmptyValue(name);
        }

        internal void Set(string name, object value)
        {
            var type = TypeOf(name);
            if (value is null || (type != typeof(string) && value is string text && string.IsNullOrWhiteSpace(text)))
            {
                _fields.Remove(name);
                return;
            }

            _fields[name] = Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        internal List<ItgRow> Part(string name)
        {
            if (!_parts.TryGetValue(name, out var rows))
            {
                _parts[name] = rows = new List<ItgRow>();
            }

            return rows;
        }

        internal ItgRow Copy()
        {
            var copy = new ItgRow();
            foreach (var field in _fields)
            {
                copy._fields[field.Key] = field.Value;
            }

            foreach (var part in _parts)
            {
                copy._parts[part.Key] = part.Value.Select(x => x.Copy()).ToList();
            }

            return copy;
        }

        private static Type TypeOf(string name)
        {
            return _types.TryGetValue(name, out var type) ? type : typeof(string);
        }

        private static Dictionary<string, Type> Types(params (Type Type, string Names)[] groups)
        {
            var types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (var group in groups)
            {
                foreach (var name in group.Names.Split(' '))
                {
                    types[name] = group.Type;
                }
            }

            return types;
        }
    }

    /// <summary>The FK engine's documents, one store per process: the buffer of each year.</summary>
    internal static class ItgStore
    {
        // Part name -> the field that holds the id the engine gives each of its rows.
        private static readonly Dictionary<string, string> _rowIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Zapis"] = "id",
            ["RejestrVAT"] = "id",
            ["Rozliczenie"] = "rozliczenie",
            ["Transakcja"] = "transakcja",
        };

        private static readonly object _lock = new object();
        /// <summary>
        /// Documents are kept only as copies in this process's memory, keyed by year id, and are
        /// lost when the process stops.
        /// </summary>
        private static readonly List<KeyValuePair<int, ItgRow>> _documents = new List<KeyValuePair<int, ItgRow>>();
        /// <summary>
        /// One counter numbers both the documents and the rows that GiveRowIds fills, so ids are
        /// unique across the two and start again from 1 each time the process starts.
        /// </summary>
        private static int _lastId;

        internal static ItgRow Load(int yearId, int id)
        {
            lock (_lock)
            {
                return _documents.FirstOrDefault(x => x.Key == yearId && (int)x.Value.Get("id") == id).Value?.Copy();
            }
        }

        /// <summary>Gives the document and its rows their ids and stores a copy.</summary>
        internal static void Insert(int yearId, ItgRow document)
        {
            lock (_lock)
            {
                document.Set("id", ++_lastId);
                GiveRowIds(document);
                _documents.Add(new KeyValuePair<int, ItgRow>(yearId, document.Copy()));
            }
        }

        /// <summary>Id of another stored document with this number in the year's buffer, or 0.</summary>
        internal static int FindDuplicate(int yearId, int id, string number)
        {
            lock (_lock)
            {
                return _documents
                    .Where(x => x.Key == yearId && (int)x.Value.Get("id") != id && string.Equals((string)x.Value.Get("nazwa"), number, StringComparison.Ordinal))
                    .Select(x => (int)x.Value.Get("id"))
                    .FirstOrDefault();
            }
        }

        private static void GiveRowIds(ItgRow row)
        {
            foreach (var part in row.Parts)
            {
                foreach (var child in part.Value)
                {
                    if (_rowIds.TryGetValue(part.Key, out var idField) && (int)child.Get(idField) == 0)
                    {
                        child.Set(idField, ++_lastId);
                    }

                    GiveRowIds(child);
                }
            }
        }
    }
}
