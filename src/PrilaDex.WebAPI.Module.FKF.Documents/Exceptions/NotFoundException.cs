/*
 * An exception type that adds nothing to Exception: no members, constructors or message of its
 * own.
 */
using System;

namespace PrilaDex.WebAPI.Module.FKF.Documents.Exceptions
{
    public class NotFoundException : Exception
    {
    }
}
