using PrilaDex.WebAPI.Base.ExtensionMethods;
using PrilaDex.WebAPI.Core.Base;
using PrilaDex.WebAPI.Core.Exceptions;
using PrilaDex.WebAPI.Interface.Enums;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue;
using PrilaDex.WebAPI.Interface.FKF.Documents.ViewModels.Issue.Custom;
using PrilaDex.WebAPI.ITGConnection.Interfaces;
using PrilaDex.WebAPI.ITGConnection.Objects;
using PrilaDex.WebAPI.ITGInterchange.Interface.Interfaces;
using PrilaDex.WebAPI.Module.FKF.Common.Helpers;
using PrilaDex.WebAPI.Module.FKF.Documents.BusinessModels;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.Mappers;
using PrilaDex.WebAPI.Module.FKF.Documents.Interfaces.V2026_1;
using Lorvomex.WebApi.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Services.ItgService
{
	/// <summary>
	/// Implementacja serwisu odpowiedzialnego za tworzenie oraz walidację
	/// dokumentów FK z wykorzystaniem końcówki ITG (Interchange).
	/// </summary>
	/// <param name="itgConnectionPool">Pula sesji ITG odpowiedzialna za zarządzanie połączeniami.</param>
	/// <param name="validationService">Walidacja modelu dokumentu przed zapisem.</param>
	/// <param name="documentErrorMapper">Serwis mapujący kolekcję błędów Interchange na komunikaty dokumentu.</param>
	internal class DocumentIssueItgService : FKValidationService, IDocumentIssueService<DocumentIssueBusinessModel>
	{

		private readonly IItgConnectionPool _itgConnectionPool;
		private readonly IValidationThatThrowsException<DocumentIssueBusinessModel> _validationService;
		private readonly IDocumentErrorMapper _documentErrorMapper;

		public DocumentIssueItgService(
			IItgConnectionPool itgConnectionPool,
			IValidationThatThrowsException<DocumentIssueBusinessModel> validationService,
			IDocumentErrorMapper documentErrorMapper)
		{
			this._itgConnectionPool = itgConnectionPool;
			this._validationService = validationService;
			this._documentErrorMapper = documentErrorMapper;
		}

		/// <summary>
		/// Waliduje dokument i zapisuje go w buforze systemu FK.
		/// </summary>
		/// <param name="documentIssue">Wejściowy model danych dokumentu.</param>
		/// <returns>Identyfikator zapisanego dokumentu wraz z rokiem obrachunkowym.</returns>
		public DocumentIdentifier Save(DocumentIssueBusinessModel documentIssue)
		{
			var documentIdentifier = default(DocumentIdentifier);
			var documentMessages = new List<DocumentMessage>();

			// Save keeps only the identifier, and the messages produced by this call are
			// discarded.
			SaveOrValidate(documentIssue, false, out documentIdentifier, out documentMessages);

			return documentIdentifier;
		}

		/// <summary>
		/// Waliduje dokument bez zapisywania go w systemie FK.
		/// </summary>
		/// <param name="documentIssue">Wejściowy model danych dokumentu.</param>
		/// <returns>Komunikaty walidacji dokumentu.</returns>
		public IEnumerable<DocumentMessage> Validate(DocumentIssueBusinessModel documentIssue)
		{
			var documentIdentifier = default(DocumentIdentifier);
			var documentMessages = new List<DocumentMessage>();

			// Validate keeps only the messages. The identifier built in validation-only mode
			// always carries id -1.
			SaveOrValidate(documentIssue, true, out documentIdentifier, out documentMessages);

			return documentMessages;
		}

		/// <summary>
		/// Buduje dokument w ITG, waliduje go i - jeżeli nie jest to tylko walidacja - zapisuje.
		/// </summary>
		/// <param name="documentIssue">Wejściowy model danych dokumentu.</param>
		/// <param name="onlyValidate">Czy wykonać wyłącznie walidację (bez zapisu).</param>
		/// <param name="documentIdentifier">Identyfikator zapisanego dokumentu wraz z rokiem obrachunkowym.</param>
		/// <param name="messages">Komunikaty walidacji dokumentu.</param>
		private void SaveOrValidate(DocumentIssueBusinessModel documentIssue, bool onlyValidate, out DocumentIdentifier documentIdentifier, out List<DocumentMessage> messages)
		{
			int id = -1;
			var nErr = -1;
			var _messages = new List<DocumentMessage>();

			// The model is validated before a pooled ITG session is taken, so a model rejected
			// here never opens a document.
			_validationService.Validate(documentIssue);

			_itgConnectionPool.PerformAction(service =>
			{
				// The using disposes the whole set returned by
				// CreateCPDokumentByInterchangeService in the order defined in
				// CPDokumentDisposables.Dispose, even when an error is recorded below.
				using (var itgDocument = CreateCPDokumentByInterchangeService(service, documentIssue))
				{
					var dokument = itgDocument.Dokument;
					var errors = itgDocument.Errors;

					try
					{
						dokument.Validate();

						// The mapping runs after dokument.Validate, so the messages reflect what
						// that call put into the shared errors collection. It is skipped when
						// Validate throws.
						_messages = _documentErrorMapper.Map(errors);

						if (!onlyValidate)
						{
							// Insert runs only after a successful Validate and only when saving.
							// Its return value is kept solely for the error message below.
							nErr = dokument.Insert();
						}
					}
					catch (Exception ex)
					{
						// The exception is not rethrown here, so execution continues to the
						// identifier check and the ModelState check below, which decide the
						// outcome. If dokument.Validate threw, the messages were never mapped and
						// stay empty.
						ExceptionError(ex);
					}


					if (!onlyValidate)
					{
						// The identifier is read even when Validate or Insert threw. A value of
						// zero or less is treated as a failed insert. In that case nErr is still
						// -1 if Insert never ran.
						id = dokument["id"];

						if (id <= 0)
						{
							this.CustomError("Insert", $"Nie udało się pobrać identyfikatora utworzonego dokumentu. Metoda zwróciła błąd [{nErr}].");

							// Each entry of the ITG error collection is copied as a separate
							// error, so ModelState becomes invalid and the check below throws.
							for (int i = 0; i < errors.Count(); i++)
							{
								CustomError("Insert", errors[i]);
							}
						}
					}
				}

				// This check runs inside the pooled action but after the using block, so every ITG
				// object is already closed when the exception leaves. Both Save and Validate throw
				// ModelStateIsInvalidException here whenever an error was recorded, including one
				// recorded from a caught exception.
				if (!ModelState.IsValid)
				{
					throw new ModelStateIsInvalidException(ModelState);
				}

			});

			// The output list is always new and non-null, and it is empty when nothing was mapped.
			messages = new List<DocumentMessage>();

			if (_messages != null && _messages.Count > 0)
			{
				messages.AddRange(_messages);
			}

			// In validation-only mode id keeps its initial -1, so Validate's callers never get a
			// real identifier from this path.
			documentIdentifier = new DocumentIdentifier(id, documentIssue.YearId);
		}

		/// <summary>
		/// Tworzy dokument w buforze ITG i wypełnia go danymi z modelu wejściowego.
		/// </summary>
		/// <param name="service">Sesja Interchange z puli połączeń.</param>
		/// <param name="documentIssue">Wejściowy model danych dokumentu.</param>
		/// <returns>Zestaw utworzonych obiektów ITG do zwolnienia po zakończeniu pracy.</returns>
		private CPDokumentDisposables CreateCPDokumentByInterchangeService(IInterchangeService service, DocumentIssueBusinessModel documentIssue)
		{
			CDocErrors errors = null;
			CPDokument dokument = null;
			CPCecha featureDokument = null;
			CPZapis recordsDokument = null;
			var recordsDokumentDisposables = new List<IDisposable>();
			var registryDisposables = new List<IDisposable>();
			CRejestrVAT registry = null;
			CPTransakcja transactionsDokument = null;
			CPRozliczenie settlementDokument = null;
			CPPowiazanie relationsDokument = null;

			try
			{
				// Ustawienie odpowiedniej daty dla dokumentu
				service.BtDatabase.CurrentDate = documentIssue.IssueDate;

				// Inicjujemy kolekcję błędów
				errors = service.CreateDocErrors();

				// Tworzymy dokument i otwieramy go w buforze
				dokument = service.CreateAndOpenDokument(string.Format("{0}:BUFOR", documentIssue.YearId));
				// This must follow the CurrentDate assignment above, so the entry date equals
				// documentIssue.IssueDate.
				dokument["datawpr"] = service.BtDatabase.CurrentDate;

				// Wypełniamy nagłówek dokumentu danymi wejściowymi
				FillDocumentHeader(dokument, documentIssue);

				// Wypełniamy pole specyficzne JPK_V7
				FillDocumentJpkV7(dokument, documentIssue.JPK_V7Attributes);

				// Wypełniamy cechy dokumentu
				if (documentIssue.Features != null)
				{
					featureDokument = dokument.Cecha;
					FillDocumentFeatures(featureDokument, documentIssue);
				}

				// Rozpoczynamy pracę na zapisach
				recordsDokument = dokument.Zapis;
				// Child collections touched per record are returned so they can be disposed before
				// the record collection itself.
				recordsDokumentDisposables.AddRange(FillAccountingEntry(recordsDokument, documentIssue));

				// Pobieramy rejestr vat dla dokumentu
				registry = dokument.RejestrVAT;

				// Jeżeli mamy wypełniony kurs waluty dla rejestru VAT to go ustawiamy
				if (documentIssue.CurrencyVAT != null)
				{
					// MoveKursVAT inside FillCurrencyVatRegistry selects the VAT rate entry before
					// its fields are written. Each position object is tracked so it is disposed
					// before the registry.
					var positionVat = registry.PozycjaVAT;
					FillCurrencyVatRegistry(positionVat, documentIssue.CurrencyVAT);
					registryDisposables.Add(positionVat);
				}

				// Jeżeli mamy wypełniony kurs waluty dla rejestru CIT/PIT to go ustawiamy
				if (documentIssue.CurrencyCIT_PIT != null)
				{
					// This reads the same PozycjaVAT property as the VAT branch. MoveKursCITPIT
					// selects the CIT/PIT rate entry, and the object is tracked for disposal on
					// its own.
					var positionCitPit = registry.PozycjaVAT;
					FillCurrencyCitPitRegistry(positionCitPit, documentIssue.CurrencyCIT_PIT);
					registryDisposables.Add(positionCitPit);
				}

				// Rejestrujemy wszyskie rejestry VAT w dokumencie
				if (documentIssue.VatRegisters != null)
				{
					FillVatRegistry(registry, documentIssue.VatRegisters);
				}

				// Wypełniamy transakcje nagłówka Dokumentu
				if (documentIssue.Transactions != null)
				{
					// transactionsDokument, settlementDokument and relationsDokument are never
					// assigned, so the struct fields stay null. These header collections are
					// released through dokument's own properties in Dispose instead.
					FillDocumentTransactions(dokument.Transakcja, documentIssue.Transactions);
				}

				// Wypełniamy rozliczenia nagłówka Dokumentu
				if (documentIssue.Settlements != null)
				{
					FillDocumentSettlements(dokument.Rozliczenie, documentIssue.Settlements);
				}

				// Wypełniamy powiązania nagłówka Dokumentu
				if (documentIssue.Relations != null)
				{
					FillDocumentRelations(dokument.Powiazanie, documentIssue.Relations);
				}


				return new CPDokumentDisposables
				{
					Dokument = dokument,
					Cecha = featureDokument,
					Zapis = recordsDokument,
					ZapisDisposables = recordsDokumentDisposables,
					Rejestr = registry,
					PozycjeRejestrDisposables = registryDisposables,
					Transakcja = transactionsDokument,
					Rozliczenie = settlementDokument,
					Powiazanie = relationsDokument,
					Errors = errors,
				};
			}
			catch (Exception)
			{
				// Upewniamy się, że wszystkie obiekty w ITG zostaną zamknięte dzięki metodzie Close
				// W przeciwnym razie, dzięki Close w destruktorze ITG, mogą zostać obiekty, które nie zostały zamknięte
				dokument?.Powiazanie?.Dispose();
				dokument?.Rozliczenie?.Dispose();
				dokument?.Transakcja?.Dispose();
				registryDisposables.ForEach(x => x?.Dispose());
				registry?.Dispose();
				recordsDokumentDisposables.ForEach(x => x?.Dispose());
				recordsDokument?.Dispose();
				featureDokument?.Dispose();
				dokument?.Dispose();
				errors?.Dispose();

				// A bare throw keeps the original stack trace after cleanup.
				throw;

			}
		}

		/// <summary>
		/// Wypełnia pola nagłówka dokumentu.
		/// </summary>
		/// <param name="doc">Dokument ITG.</param>
		/// <param name="docIssue">Wejściowy model danych dokumentu.</param>
		private void FillDocumentHeader(CPDokument doc, DocumentIssueBusinessModel docIssue)
		{
			// The type code and number are assigned directly, so they are always written, even
			// when null.
			doc["skrot"] = docIssue.TypeCode;
			doc["nazwa"] = docIssue.DocumentNumber;

			SetValue(x => doc["tresc"] = x, docIssue.Content);
			SetValue<int>(x => doc["kontrahent"] = x, docIssue.ContractorPosition);
			SetValue<int>(x => doc["kontrahentSprzedawcaLubNabywca"] = x, docIssue.BuyerOrSellerContractorPosition);
			SetValue<DateTime>(x => doc["datadok"] = x, docIssue.DocumentDate);
			SetValue<DateTime>(x => doc["dataoper"] = x, docIssue.OperationDate);
			SetValue<DateTime>(x => doc["datawpl"] = x, docIssue.ReceiptDate);
			SetValue<DateTime>(x => doc["dataokr"] = x, docIssue.PeriodDate);
			SetValue<DateTime>(x => doc["dataOdprawy"] = x, docIssue.ClearanceDate);
			SetValue(x => doc["kurs"] = x, docIssue.CurrencyRate?.ToString());
			// The enum is stored as its integer value.
			SetValue<enumCurrencyRateType>(x => doc["typkursu"] = (int)x.Value, docIssue.CurrencyRateType);
			SetValue(x => doc["waluta"] = x, docIssue.Currency);
			SetValue<int>(x => doc["tabela"] = x, docIssue.CurrencyRateTableId);
			SetValue(x => doc["kwota"] = x, docIssue.ValuePLN?.ToString());
			SetValue(x => doc["wkwota"] = x, docIssue.Value?.ToString());
			SetValue(x => doc["kwotaZRow"] = x, docIssue.ValueParallel?.ToString());
			SetValue(x => doc["kwotaPozaRej"] = x, docIssue.ValueOffVatRegistry?.ToString());
			SetValue(x => doc["saldopoczrk"] = x, docIssue.OpeningBalance?.ToString());
			SetValue(x => doc["saldozaprk"] = x, docIssue.RecordsBalance?.ToString());
			SetValue<DateTime>(x => doc["dataWystawieniaKsef"] = x, docIssue.IssueDateKSeF);
			SetValue(x => doc["guidEarch"] = x, docIssue.eArchiveId?.ToString());
			SetValue(x => doc["numerKsef"] = x, docIssue.NumberKSeF);
			SetValue<int>(x => doc["znacznik"] = x, docIssue.Marker);
			SetValue<enumFKSplitPaymentType>(x => doc["mppFlags"] = (int)x.Value, docIssue.SplitPaymentType);
			// The flag is always written, as "1" or "0".
			SetValue(x => doc["proceduraSME"] = x, docIssue.IsSmeProcedure ? "1" : "0");
		}

		/// <summary>
		/// Zapisuje ustawione atrybuty JPK_V7 dokumentu jako listę rozdzieloną przecinkami.
		/// </summary>
		/// <param name="doc">Dokument ITG.</param>
		/// <param name="jpkV7">Flagi atrybutów JPK_V7 dokumentu.</param>
		private void FillDocumentJpkV7(CPDokument doc, enumJPK_V7DocumentAttribute? jpkV7)
		{
			if (!jpkV7.HasValue)
			{
				// With no value the field is explicitly cleared rather than left unset.
				doc["JPK_V7"] = string.Empty;

				return;
			}

			// Members with value 0 are dropped, so only set flags are listed. Two set flags named
			// A and B give "A,B", and a value with no flags set gives an empty string.
			var docJpkV7Attribute = Enum<enumJPK_V7DocumentAttribute>.GetFlags(jpkV7.Value)
				.Where(x => (int)(enumJPK_V7DocumentAttribute)x != 0)
				.Select(x => x.ToString());

			doc["JPK_V7"] = string.Join(",", docJpkV7Attribute);
		}

		/// <summary>
		/// Dodaje cechy dokumentu.
		/// </summary>
		/// <param name="feature">Cechy dokumentu ITG.</param>
		/// <param name="docIssue">Wejściowy model danych dokumentu.</param>
		private void FillDocumentFeatures(CPCecha feature, DocumentIssueBusinessModel docIssue)
		{
			foreach (int typ in docIssue.Features)
			{
				// Each feature type gets its own row. Insert must precede the assignment, and
				// duplicate types produce duplicate rows.
				feature.Insert();
				feature["typ"] = typ;
			}
		}

		/// <summary>
		/// Dodaje zapisy księgowe dokumentu wraz z ich transakcjami, rozliczeniami, cechami i wymiarami.
		/// </summary>
		/// <param name="records">Zapisy dokumentu ITG.</param>
		/// <param name="docIssue">Wejściowy model danych dokumentu.</param>
		/// <returns>Obiekty ITG utworzone dla zapisów, do zwolnienia po zakończeniu pracy.</returns>
		private List<IDisposable> FillAccountingEntry(CPZapis records, DocumentIssueBusinessModel docIssue)
		{
			var disposables = new List<IDisposable>();

			foreach (var recIssue in docIssue.Records)
			{
				// Insert adds a new row and makes it current. Every field set afterwards in this
				// iteration lands on that row, so the call must come first.
				records.Insert();

				if (recIssue.Account != null)
				{
					FillRecordAccounts(records, recIssue.Account);
				}

				FillRecordBasicData(records, recIssue);

				// This runs after FillRecordBasicData, so it overrides the numerDok set there. A
				// record without its own number gets the document's number instead.
				records["numerDok"] = (recIssue.DocumentNumber ?? docIssue.DocumentNumber).SafeNull();

				if (recIssue.Transactions != null)
				{
					FillRecordTransactions(records.Transakcja, recIssue);

					disposables.Add(records.Transakcja);
				}

				if (recIssue.Settlements != null)
				{
					FillRecordSettlements(records.Rozliczenie, recIssue);

					disposables.Add(records.Rozliczenie);
				}

				if (recIssue.Features != null)
				{
					FillRecordFeatures(records.Cecha, recIssue);

					disposables.Add(records.Cecha);
				}

				if (recIssue.DimensionSplits != null)
				{
					FillRecordDimensionSplits(records.Wymiar, recIssue);

					disposables.Add(records.Wymiar);
				}
			}

			return disposables;
		}

		/// <summary>
		/// Ustawia konto syntetyczne i pozycje analityczne zapisu.
		/// </summary>
		/// <param name="records">Zapisy dokumentu ITG.</param>
		/// <param name="accounts">Konto zapisu.</param>
		private void FillRecordAccounts(CPZapis records, DocumentRecordAccountIssue accounts)
		{
			// Only positive values are written. Zero or a negative value leaves the ITG default
			// for that account level untouched.
			if (accounts.Synthetic > 0)
			{
				records["synt"] = accounts.Synthetic;
			}

			if (accounts.Analytic1 > 0)
			{
				records["poz1"] = accounts.Analytic1;
			}

			if (accounts.Analytic2 > 0)
			{
				records["poz2"] = accounts.Analytic2;
			}

			if (accounts.Analytic3 > 0)
			{
				records["poz3"] = accounts.Analytic3;
			}

			if (accounts.Analytic4 > 0)
			{
				records["poz4"] = accounts.Analytic4;
			}

			if (accounts.Analytic5 > 0)
			{
				records["poz5"] = accounts.Analytic5;
			}
		}

		/// <summary>
		/// Ustawia podstawowe dane zapisu: stronę, kwoty, walutę, opis.
		/// </summary>
		/// <param name="records">Zapisy dokumentu ITG.</param>
		/// <param name="recIssue">Dane zapisu.</param>
		private void FillRecordBasicData(CPZapis records, DocumentRecordIssue recIssue)
		{
			// The side enum is stored as its integer value.
			records["strona"] = (int)recIssue.Side;
			SetValue(x => records["kurs"] = x, recIssue.CurrencyRate?.ToString());
			SetValue<enumCurrencyRateType>(x => records["typkursu"] = x, recIssue.CurrencyRateType);
			SetValue(x => records["waluta"] = x, recIssue.Currency);
			SetValue<int>(x => records["tabela"] = x, recIssue.CurrencyRateTableId);
			SetValue(x => records["kwota"] = x, recIssue.ValuePLN?.ToString());
			SetValue(x => records["wkwota"] = x, recIssue.Value?.ToString());
			records["pozycja"] = recIssue.No;
			records["rozbicie"] = recIssue.SplitNo;
			SetValue(x => records["opis"] = x, recIssue.Description);
			SetValue<enumRecordDecsriptionKind>(x => records["typopisu"] = (int)x.Value, recIssue.DescriptionKind);
			SetValue<enumParallelType>(x => records["zapisRownolegly"] = (int)x.Value, recIssue.ParallelType);
			SetValue(x => records["numerDok"] = x, recIssue.DocumentNumber);
			SetValue<DateTime>(x => records["dataKPKW"] = x, recIssue.KPKWDate);
			SetValue<bool>(x => records["kontoRap"] = x, recIssue.ReportAccount);
		}

		/// <summary>
		/// Dodaje transakcje zapisu.
		/// </summary>
		/// <param name="transaction">Transakcje zapisu ITG.</param>
		/// <param name="recIssue">Dane zapisu.</param>
		private void FillRecordTransactions(CPTransakcja transaction, DocumentRecordIssue recIssue)
		{
			foreach (var transactionIssue in recIssue.Transactions)
			{
				transaction.Insert();
				SetValue<int>(x => transaction["transakcja"] = x, transactionIssue.TransactionId);
				SetValue(x => transaction["kurs"] = x, transactionIssue.CurrencyRate?.ToString());
				SetValue(x => transaction["waluta"] = x, transactionIssue.Currency);
				SetValue(x => transaction["kwota"] = x, transactionIssue.ValuePLN?.ToString());
				SetValue(x => transaction["kwota_w"] = x, transactionIssue.Value?.ToString());
				SetValue<enumTransactionInterestType>(x => transaction["ustawowe"] = (int)x.Value, transactionIssue.InterestType);
				SetValue(x => transaction["stopa"] = x, transactionIssue.InterestRate?.ToString());
				SetValue<bool>(x => transaction["zaliczka"] = x, transactionIssue.Advance);
				SetValue<DateTime>(x => transaction["termin"] = x, transactionIssue.MaturityDate);
				SetValue(x => transaction["podstawaRKP"] = x, transactionIssue.RKP?.ToString());
				SetValue(x => transaction["rachBenef"] = x, transactionIssue.BankAccountId?.ToString());
				SetValue(x => transaction["znacznik"] = x, transactionIssue.Marker?.ToString());
			}
		}

		/// <summary>
		/// Dodaje rozliczenia zapisu.
		/// </summary>
		/// <param name="settlement">Rozliczenia zapisu ITG.</param>
		/// <param name="recIssue">Dane zapisu.</param>
		private void FillRecordSettlements(CPRozliczenie settlement, DocumentRecordIssue recIssue)
		{
			foreach (var settleIssue in recIssue.Settlements)
			{
				settlement.Insert();
				SetValue<int>(x => settlement["transakcja"] = x, settleIssue.TransactionId);
				SetValue(x => settlement["kurs"] = x, settleIssue.CurrencyRate?.ToString());
				SetValue(x => settlement["waluta"] = x, settleIssue.Currency);
				SetValue(x => settlement["kwota"] = x, settleIssue.ValuePLN?.ToString());
				SetValue(x => settlement["kwota_w"] = x, settleIssue.Value?.ToString());
				SetValue(x => settlement["kursWO"] = x, settleIssue.CurrencyRateForeign?.ToString());
				SetValue(x => settlement["walutaObca"] = x, settleIssue.CurrencyForeign);
				SetValue(x => settlement["rozliczonoWO"] = x, settleIssue.ValueForeign?.ToString());
				SetValue(x => settlement["dokRozliczany"] = x, settleIssue.SettledDocument);
			}
		}

		/// <summary>
		/// Dodaje cechy zapisu.
		/// </summary>
		/// <param name="feature">Cechy zapisu ITG.</param>
		/// <param name="recIssue">Dane zapisu.</param>
		private void FillRecordFeatures(CPCecha feature, DocumentRecordIssue recIssue)
		{
			foreach (var featureType in recIssue.Features)
			{
				feature.Insert();
				feature["rodzaj"] = 1;
				feature["typ"] = featureType;
			}
		}

		/// <summary>
		/// Dodaje podział zapisu na wymiary.
		/// </summary>
		/// <param name="dimension">Wymiary zapisu ITG.</param>
		/// <param name="recIssue">Dane zapisu.</param>
		private void FillRecordDimensionSplits(CPWymiar dimension, DocumentRecordIssue recIssue)
		{
			foreach (var dimensionIssue in recIssue.DimensionSplits)
			{
				dimension.Insert();

				// ToString formats with the current thread culture, so the decimal separator
				// depends on that culture. The same holds for every numeric value passed as text
				// in this class.
				dimension["kwota"] = dimensionIssue.SplitValue.ToString(); // Kwota zapisu

				foreach (var dimensionValue in dimensionIssue.Dimensions)
				{
					// The column name is built from the index, so Index 2 writes WYMIAR2.
					dimension[$"WYMIAR{dimensionValue.Index}"] = dimensionValue.Value; // Wartość wymiaru
				}
			}
		}

		/// <summary>
		/// Ustawia kurs waluty dla rejestru VAT.
		/// </summary>
		/// <param name="position">Pozycja rejestru ITG.</param>
		/// <param name="regIssue">Dane kursu waluty.</param>
		private void FillCurrencyVatRegistry(CPPozycjaVAT position, DocumentVatRegisterCurrencyIssue regIssue)
		{
			// The position is moved to the VAT rate entry first, so the fields below are written
			// there.
			position.MoveKursVAT();
			SetValue(x => position["TypExt"] = x, ((int)enumCurrencyRateTypeVAT.VAT).ToString());
			SetValue(x => position["Nazwa"] = x, regIssue.Currency);
			SetValue(x => position["Wartosc"] = x, regIssue.CurrencyRate?.ToString());
			// Only the date part is kept, so any time of day in the input is dropped. A missing
			// date stays null.
			SetValue<DateTime>(x => position["Data"] = x, regIssue.CurrencyRateTableDate != null ? regIssue.CurrencyRateTableDate.GetValueOrDefault().Date : (DateTime? )null);
			SetValue(x => position["ExtId"] = x, regIssue.CurrencyRateTableId?.ToString());
		}

		/// <summary>
		/// Ustawia kurs waluty dla rejestru CIT/PIT.
		/// </summary>
		/// <param name="position">Pozycja rejestru ITG.</param>
		/// <param name="regIssue">Dane kursu waluty.</param>
		private void FillCurrencyCitPitRegistry(CPPozycjaVAT position, DocumentVatRegisterCurrencyIssue regIssue)
		{
			// The position is moved to the CIT/PIT rate entry first, so the fields below are
			// written there.
			position.MoveKursCITPIT();
			SetValue(x => position["TypExt"] = x, ((int)enumCurrencyRateTypeVAT.CIT_PIT).ToString());
			SetValue(x => position["Nazwa"] = x, regIssue.Currency);
			SetValue(x => position["Wartosc"] = x, regIssue.CurrencyRate?.ToString());
			SetValue<DateTime>(x => position["Data"] = x, regIssue.CurrencyRateTableDate != null ? regIssue.CurrencyRateTableDate.GetValueOrDefault().Date : (DateTime? )null);
			SetValue(x => position["ExtId"] = x, regIssue.CurrencyRateTableId?.ToString());
		}

		/// <summary>
		/// Dodaje pozycje rejestrów VAT dokumentu.
		/// </summary>
		/// <param name="registry">Rejestr VAT ITG.</param>
		/// <param name="vatRegistries">Pozycje rejestrów VAT.</param>
		private void FillVatRegistry(CRejestrVAT registry, List<DocumentVatRegisterIssue> vatRegistries)
		{
			foreach (var regIssue in vatRegistries)
			{
				// Dodaj nową pozycję
				registry.Insert();

				FillVatRegistryBasicInformations(registry, regIssue);

				// Wypełniamy dane VAT wg JPK_V7
				if (regIssue.JPK_V7ProductGroups != null)
				{
					// The nullable value is known to be set here, so the cast cannot fail on null.
					FillRegistryJpkV7(registry, (enumJPK_V7ProductGroup)regIssue.JPK_V7ProductGroups);
				}

				// Wypełnamy stawkę vat
				if (!String.IsNullOrWhiteSpace(regIssue.VatRate))
				{
					FillVatRegistryVatRates(registry, regIssue);
				}
			}
		}

		/// <summary>
		/// Ustawia podstawowe dane pozycji rejestru VAT.
		/// </summary>
		/// <param name="registry">Rejestr VAT ITG.</param>
		/// <param name="regIssue">Dane pozycji rejestru.</param>
		private void FillVatRegistryBasicInformations(CRejestrVAT registry, DocumentVatRegisterIssue regIssue)
		{
			registry["def"] = regIssue.DefinitionId;
			SetValue<bool>(x => registry["nienaliczany"] = x, regIssue.Chargable);
			SetValue<enumVatRegisterTypeABCD>(x => registry["typabc"] = (int)x.Value, regIssue.Type);
			SetValue(x => registry["netto"] = x, regIssue.NetValuePLN?.ToString());
			SetValue(x => registry["vat"] = x, regIssue.VatValuePLN?.ToString());
			SetValue(x => registry["brutto"] = x, regIssue.GrossValuePLN?.ToString());
			SetValue(x => registry["nettoWaluta"] = x, regIssue.NetValue?.ToString());
			SetValue(x => registry["vatWaluta"] = x, regIssue.VatValue?.ToString());
			SetValue(x => registry["bruttoWaluta"] = x, regIssue.GrossValue?.ToString());
			SetValue<bool>(x => registry["ue"] = x, regIssue.UE);
			SetValue<bool>(x => registry["usluga"] = x, regIssue.Service);
			SetValue<DateTime>(x => registry["okres"] = x, regIssue.Period);
			SetValue<enumVatRegisterPeriodType>(x => registry["oczek"] = (int)x.Value, regIssue.PeriodType);
			SetValue<int>(x => registry["znacznik"] = x, regIssue.Marker);
			SetValue<int>(x => registry["pozNum"] = x, regIssue.SplitNo);
			SetValue<int>(x => registry["kontrahent"] = x, regIssue.ContractorPosition);
			SetValue<DateTime>(x => registry["datadok"] = x, regIssue.DocumentDate);
			SetValue<DateTime>(x => registry["dataWS"] = x, regIssue.ReceiptDate);
			SetValue(x => registry["krajDostawy"] = x, regIssue.OssDeliveryCountry);
			SetValue(x => registry["krajWysylki"] = x, regIssue.OssShippingCountry);
			SetValue<DateTime>(x => registry["korektaOSS"] = x, regIssue.OssCorrectionDate);
			SetValue<enumOssDeliveryKind>(x => registry["rodzajDostawy"] = x, regIssue.OssDeliveryKind);
		}

		/// <summary>
		/// Zapisuje ustawione grupy towarowe JPK_V7 pozycji rejestru jako listę rozdzieloną przecinkami.
		/// </summary>
		/// <param name="registry">Rejestr VAT ITG.</param>
		/// <param name="jpkGroup">Flagi grup towarowych JPK_V7.</param>
		private void FillRegistryJpkV7(CRejestrVAT registry, enumJPK_V7ProductGroup jpkGroup)
		{
			// As for the document attributes, zero-valued members are dropped and the set group
			// names are joined with commas.
			var docJpkV7Attribute = Enum<enumJPK_V7ProductGroup>.GetFlags(jpkGroup)
				.Where(x => (int)(enumJPK_V7ProductGroup)x != 0)
				.Select(x => x.ToString());

			registry["JPK_V7"] = string.Join(",", docJpkV7Attribute);
		}

		/// <summary>
		/// Ustawia stawkę VAT pozycji rejestru, zamieniając stawki ZW, NP i BP na ich kody.
		/// </summary>
		/// <param name="registry">Rejestr VAT ITG.</param>
		/// <param name="regIssue">Dane pozycji rejestru.</param>
		private void FillVatRegistryVatRates(CRejestrVAT registry, DocumentVatRegisterIssue regIssue)
		{
			// The comparison ignores case, so "zw" and "Zw" map like "ZW". Any other text, for
			// example "23", is passed through unchanged as a string.
			if ("ZW".Equals(regIssue.VatRate, StringComparison.InvariantCultureIgnoreCase))
			{
				registry["stawka"] = -1;
			}
			else if ("NP".Equals(regIssue.VatRate, StringComparison.InvariantCultureIgnoreCase))
			{
				registry["stawka"] = -2;
			}
			else if ("BP".Equals(regIssue.VatRate, StringComparison.InvariantCultureIgnoreCase))
			{
				registry["stawka"] = -3;
			}
			else
			{
				registry["stawka"] = regIssue.VatRate;
			}
		}

		/// <summary>
		/// Dodaje transakcje nagłówka dokumentu.
		/// </summary>
		/// <param name="transaction">Transakcje dokumentu ITG.</param>
		/// <param name="transactions">Dane transakcji.</param>
		private void FillDocumentTransactions(CPTransakcja transaction, List<DocumentTransactionIssue> transactions)
		{
			foreach (var transactionIssue in transactions)
			{
				transaction.Insert();
				SetValue<int>(x => transaction["transakcja"] = x, transactionIssue.TransactionId);
				SetValue(x => transaction["kurs"] = x, transactionIssue.CurrencyRate?.ToString());
				SetValue(x => transaction["waluta"] = x, transactionIssue.Currency);
				SetValue(x => transaction["kwota"] = x, transactionIssue.ValuePLN?.ToString());
				SetValue(x => transaction["kwota_w"] = x, transactionIssue.Value?.ToString());
				SetValue<enumTransactionInterestType>(x => transaction["ustawowe"] = (int)x.Value, transactionIssue.InterestType);
				SetValue(x => transaction["stopa"] = x, transactionIssue.InterestRate?.ToString());
				SetValue<bool>(x => transaction["zaliczka"] = x, transactionIssue.Advance);
				SetValue<DateTime>(x => transaction["termin"] = x, transactionIssue.MaturityDate);
				SetValue(x => transaction["podstawaRKP"] = x, transactionIssue.RKP?.ToString());
				SetValue(x => transaction["rachBenef"] = x, transactionIssue.BankAccountId?.ToString());
				SetValue(x => transaction["znacznik"] = x, transactionIssue.Marker?.ToString());
			}
		}

		/// <summary>
		/// Dodaje rozliczenia nagłówka dokumentu.
		/// </summary>
		/// <param name="settlement">Rozliczenia dokumentu ITG.</param>
		/// <param name="settlements">Dane rozliczeń.</param>
		private void FillDocumentSettlements(CPRozliczenie settlement, List<DocumentSettlementIssue> settlements)
		{
			foreach (var settleIssue in settlements)
			{
				settlement.Insert();
				SetValue<int>(x => settlement["transakcja"] = x, settleIssue.TransactionId);
				SetValue(x => settlement["kurs"] = x, settleIssue.CurrencyRate?.ToString());
				SetValue(x => settlement["waluta"] = x, settleIssue.Currency);
				SetValue(x => settlement["kwota"] = x, settleIssue.ValuePLN?.ToString());
				SetValue(x => settlement["kwota_w"] = x, settleIssue.Value?.ToString());
				SetValue(x => settlement["kursWO"] = x, settleIssue.CurrencyRateForeign?.ToString());
				SetValue(x => settlement["walutaObca"] = x, settleIssue.CurrencyForeign);
				SetValue(x => settlement["rozliczonoWO"] = x, settleIssue.ValueForeign?.ToString());
				SetValue(x => settlement["dokRozliczany"] = x, settleIssue.SettledDocument);
			}
		}

		/// <summary>
		/// Dodaje powiązania dokumentu z innymi dokumentami.
		/// </summary>
		/// <param name="relation">Powiązania dokumentu ITG.</param>
		/// <param name="relations">Dane powiązań.</param>
		private void FillDocumentRelations(CPPowiazanie relation, List<DocumentRelationIssue> relations)
		{
			foreach (var relateIssue in relations)
			{
				// Each relation becomes a new row, and all three fields are always written, even
				// when null.
				relation.Insert();
				relation["numerDok"] = relateIssue.DocumentNumber;
				relation["dataDok"] = relateIssue.DocumentDate;
				relation["kontrahent"] = relateIssue.ContractorPosition;
			}
		}

		/// <summary>
		/// Zestaw obiektów ITG dokumentu zwalnianych razem.
		/// </summary>
		private struct CPDokumentDisposables : IDisposable
		{
			public CPDokument Dokument;
			public CPCecha Cecha;
			public CPZapis Zapis;
			public List<IDisposable> ZapisDisposables;
			public List<IDisposable> PozycjeRejestrDisposables;
			public CRejestrVAT Rejestr;
			public CPTransakcja Transakcja;
			public CPRozliczenie Rozliczenie;
			public CPPowiazanie Powiazanie;
			public CDocErrors Errors;

			/// <summary>
			/// ZapisDisposables and PozycjeRejestrDisposables are used without a null check, so
			/// both lists must be set. CreateCPDokumentByInterchangeService always sets them,
			/// possibly empty.
			/// </summary>
			public void Dispose()
			{
				// Upewniamy się, że wszystkie obiekty w ITG zostaną zamknięte dzięki metodzie Close
				// W przeciwnym razie, dzięki Close w destruktorze ITG, mogą zostać obiekty, które nie zostały zamknięte
				Dokument?.Powiazanie?.Dispose();
				Dokument?.Rozliczenie?.Dispose();
				Dokument?.Transakcja?.Dispose();
				PozycjeRejestrDisposables.ForEach(x => x?.Dispose());
				Rejestr?.Dispose();
				ZapisDisposables.ForEach(x => x?.Dispose());
				Zapis?.Dispose();
				Cecha?.Dispose();
				Dokument?.Dispose();
				Errors?.Dispose();
			}
		}
	}

}
