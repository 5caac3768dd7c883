/*
 * Exception for an unknown dimension code at a numbered dimension slot; the index is padded to two
 * digits, so index 3 prints as Wymiaru03 and index 12 as Wymiaru12.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class AdditionalDimensionWithIndexNotFoundException : Exception
    {
        public const string SwaggerDescription = "Nie odnaleziono wymiaru.";
        public AdditionalDimensionWithIndexNotFoundException(string dimensionValue, int dimensionIndex) : base($"Nie odnaleziono wymiaru o kodzie {dimensionValue} dla Wymiaru{dimensionIndex.ToString().PadLeft(2, '0')}")
        {

        }
    }
}
