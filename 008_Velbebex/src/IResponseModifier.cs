/*
 * Contract for rewriting a response held as a list of bytes.
 */
using System;
using System.Collections.Generic;

internal interface IResponseModifier
{
    List<Byte> ModifyResponse(List<Byte> aResponse);
}
