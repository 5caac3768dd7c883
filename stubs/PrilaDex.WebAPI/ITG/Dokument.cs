// Stand-in for the FK engine's ITG interchange (a host program not available here): a document and its parts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces
{
    /// <summary>An engine object: fields of its current row by name; a field never set reads as its type's empty value.</summary>
    public abstract class ItgObject : IDisposable
    {
        internal abstract ItgRow Current { get; }

        public dynamic this[string name]
        {
            get => Current is null ? ItgRow.EmptyValue(name) : Current.Get(name);
            set => (Current ?? throw new InvalidOperationException($"Brak bieżącego wiersza do ustawienia pola [{name}].")).Set(name, value);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Rows of one part, walked with a cursor; Insert adds a row and moves to it.</summary>
    public abstract class ItgRowSet : ItgObject
    {
        private readonly List<ItgRow> _rows;
        private int _position = -1;

        internal ItgRowSet(List<ItgRow> rows)
        {
            _rows = rows;
        }

        internal override ItgRow Current => _position >= 0 && _position < _rows.Count ? _rows[_position] : null;

        /// <summary>1 when past the last row, else 0.</summary>
        public int EOF => Current is null ? 1 : 0;

        public void Insert()
        {
            _rows.Add(new ItgRow());
            _position = _rows.Count - 1;
        }

        /// <returns>The row's number from 1, or 0 when there is none.</returns>
        public int MoveFirst(int fetch = 0)
        {
            _position = 0;
            return Current is null ? 0 : _position + 1;
        }

        /// <returns>The row's number from 1, or 0 when there is none.</returns>
        public int MoveNext()
        {
            if (_position < _rows.Count)
            {
                _position++;
            }

            return Current is null ? 0 : _position + 1;
        }

        internal List<ItgRow> PartOfCurrent(string name)
        {
            return Current?.Part(name) ?? new List<ItgRow>();
        }
    }

    public class CPDokument : ItgObject
    {
        private readonly InterchangeService _service;
        private readonly int _yearId;
        private ItgRow _row;

        internal CPDokument(InterchangeService service, int yearId)
        {
            _service = service;
            _yearId = yearId;
            Clear();
        }

        internal override ItgRow Current => _row;

        public CPZapis Zapis => new CPZapis(_row.Part("Zapis"));

        public CRejestrVAT RejestrVAT => new CRejestrVAT(_row.Part("RejestrVAT"), _row);

        public CPTransakcja Transakcja => new CPTransakcja(_row.Part("Transakcja"));

        public CPRozliczenie Rozliczenie => new CPRozliczenie(_row.Part("Rozliczenie"));

        public CPCecha Cecha => new CPCecha(_row.Part("Cecha"));

        public CPPowiazanie Powiazanie => new CPPowiazanie(_row.Part("Powiazanie"));

        public void Clear()
        {
            _row = new ItgRow();
            _row.Set("rokid", _yearId);
        }

        /// <summary>Loads the document from the year's buffer; when there is none, the document stays empty (id 0).</summary>
        /// <returns>1: the call itself succeeded.</returns>
        public int GetByID(int id)
        {
            var stored = ItgStore.Load(_yearId, id);
            if (stored is null)
            {
                Clear();
            }
            else
            {
                _row = stored;
            }

            return 1;
        }

        /// <summary>Puts the engine's messages into the session's CDocErrors: only the duplicate-number warning.</summary>
        public void Validate()
        {
            var errors = _service.Errors;
            if (errors is null)
            {
                return;
            }

            errors.Clear();
            var number = (string)_row.Get("nazwa");
            if (!string.IsNullOrWhiteSpace(number))
            {
                int duplicateId = ItgStore.FindDuplicate(_yearId, (int)_row.Get("id"), number);
                if (duplicateId != 0)
                {
                    errors.Add($"Dokument o podanym numerze został już wprowadzony do bufora. Znaleziony duplikat: {number} (id {duplicateId}).", CDocErrors.Warning);
                }
            }
        }

        /// <summary>Stores the document in the year's buffer and sets its id.</summary>
        /// <returns>1: the call succeeded.</returns>
        public int Insert()
        {
            ItgStore.Insert(_yearId, _row);
            return 1;
        }
    }

    public class CPZapis : ItgRowSet
    {
        internal CPZapis(List<ItgRow> rows) : base(rows)
        {
        }

        /// <summary>Account number of the current record: synthetic and its non-zero analytic positions, joined with '-'.</summary>
        public string Konto => string.Join("-", new[] { (int)this["synt"] }
            .Concat(Enumerable.Range(1, 5).Select(i => (int)this[$"poz{i}"]).Where(x => x != 0)));

        public CPTransakcja Transakcja => new CPTransakcja(PartOfCurrent("Transakcja"));

        public CPRozliczenie Rozliczenie => new CPRozliczenie(PartOfCurrent("Rozliczenie"));

        public CPCecha Cecha => new CPCecha(PartOfCurrent("Cecha"));

        public CPWymiar Wymiar => new CPWymiar(PartOfCurrent("Wymiar"));
    }

    public class CRejestrVAT : ItgRowSet
    {
        private readonly ItgRow _document;

        internal CRejestrVAT(List<ItgRow> rows, ItgRow document) : base(rows)
        {
            _document = document;
        }

        /// <summary>The document's VAT and CIT/PIT currency rates.</summary>
        public CPPozycjaVAT PozycjaVAT => new CPPozycjaVAT(_document);
    }

    public class CPPozycjaVAT : ItgObject
    {
        private readonly ItgRow _document;
        private ItgRow _current;

        internal CPPozycjaVAT(ItgRow document)
        {
            _document = document;
        }

        internal override ItgRow Current => _current;

        public void MoveKursVAT()
        {
            _current = Single("KursVAT");
        }

        public void MoveKursCITPIT()
        {
            _current = Single("KursCITPIT");
        }

        private ItgRow Single(string part)
        {
            var rows = _document.Part(part);
            if (rows.Count == 0)
            {
                rows.Add(new ItgRow());
            }

            return rows[0];
        }
    }

    public class CPTransakcja : ItgRowSet
    {
        internal CPTransakcja(List<ItgRow> rows) : base(rows)
        {
        }
    }

    public class CPRozliczenie : ItgRowSet
    {
        internal CPRozliczenie(List<ItgRow> rows) : base(rows)
        {
        }
    }

    public class CPCecha : ItgRowSet
    {
        internal CPCecha(List<ItgRow> rows) : base(rows)
        {
        }
    }

    public class CPWymiar : ItgRowSet
    {
        internal CPWymiar(List<ItgRow> rows) : base(rows)
        {
        }
    }

    public class CPPowiazanie : ItgRowSet
    {
        internal CPPowiazanie(List<ItgRow> rows) : base(rows)
        {
        }
    }
}
