/*
 * Reads the VIN through mode 9, PID 0x02, decoding the multi-frame answer according to the
 * protocol passed to SetParameters. For the non-CAN protocols it strips the three header bytes of
 * each seven-byte frame and any zero bytes. For ISO 15765, ModifyResponse first removes counter
 * bytes from the raw reply; InterpretRawResponseData then drops the first two bytes and a third
 * byte equal to 0x01. The remaining bytes are decoded as ASCII. SetParameters must run before
 * either method, since both switch on the stored protocol.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.Commands
{
    public class ObdiiVin : ObdiiBase<string>, IParameterizable, IResponseModifier
    {
        private ObdiiProtocol _protocol;

        #region public override ObdiiMode TestMode
        public override ObdiiMode TestMode
        {
            get { return ObdiiMode.Mode9; }
        }
        #endregion

        #region public override byte Pid
        public override byte Pid
        {
            get { return 0x02; }
        }
        #endregion

        #region public override uint TimeoutInMilliseconds
        public override uint TimeoutInMilliseconds
        {
            // Longer than the 150 ms used by the other PIDs in this folder.
            get { return 500; }
        }
        #endregion

        #region public override string Name
        public override string Name
        {
            get { return "VIN"; }
        }
        #endregion

        #region public override string Formula
        public override string Formula
        {
            get { throw new NotSupportedException(); }
        }
        #endregion


        public void SetParameters(object[] objects)
        {
            // Expects the protocol as the first element; an element of another type throws
            // InvalidCastException, and an empty array throws IndexOutOfRangeException.
            _protocol  = (ObdiiProtocol)objects[0];
        }
        

        public override void InterpretRawResponseData(byte[] response)
        {
            switch (_protocol)
            {
                // The non-CAN protocols answer 09 02 in seven-byte frames (49 02 0N + 4 bytes).
                case ObdiiProtocol.SAEJ1850PWM:
                case ObdiiProtocol.SAEJ1850VPW:
                case ObdiiProtocol.ISO9141:
                case ObdiiProtocol.ISO14230:
                    {
                        // Five frames of seven bytes give 35 - 15 = 20, which is divisible by 4,
                        // so decoding goes ahead; any other shape returns early and leaves Result
                        // unchanged.
                        if ((response.Length - 15) % 4 != 0) return;

                        // find the number of zero bytes in response
                        var zeroCount = 0;

                        for (int i = 0; i < response.Length; i++)
                        {
                            if (response[i] == 0)
                            {
                                zeroCount++;
                            }
                        }

                        // Sized as all bytes minus 15 header bytes minus the zeros counted over
                        // the whole response, which matches the non-zero payload when the headers
                        // hold no zeros.
                        byte[] result = new byte[response.Length - 15 - zeroCount];

                        zeroCount = 0;

                        for (int i = 0; i < response.Length; i++)
                        {
                            // Positions 0 to 2 of each seven-byte frame are skipped, and zeroCount
                            // is reused here as the write index.
                            if (i % 7 > 2 && response[i] != 0)
                            {
                                result[zeroCount++] = response[i];
                            }
                        }

                        var answer = ExtractAsciiString(result);

                        Result = answer;
                    }
                    break;
                case ObdiiProtocol.ISO15765:
                {
                    try
                    {
                        var index = 0;
                        var bytesList = new List<byte>();
                        foreach (var b in response)
                        {
                            // The first two bytes are dropped, the byte at position 2 is kept
                            // unless it equals 0x01, and every later byte is kept.
                            if ((index > 1))
                            {
                                if (index == 2)
                                {
                                    if(b != 0x01)
                                    {
                                        bytesList.Add(b);
                                    }
                                }
                                else
                                {
                                    bytesList.Add(b);
                                }
                            }

                            index++;
                        }

                        string vin = ExtractAsciiString(bytesList.ToArray());
                        Result = vin;
                    }
                    catch (Exception x)
                    {
                        // Wraps any failure in a plain Exception that carries the original message
                        // and stack trace.
                        throw new Exception(String.Format("Vin parsing error. \r\n\r\n{0}\r\n\r\n{1}", x.Message, x.StackTrace));
                    }
                }
                    break;
                default:
                    // Reached for any protocol not listed above.
                    throw new Exception("Obdii Protocol Not recognized.");
            }
        }
        

        public List<byte> ModifyResponse(List<byte> response)
        {
            // Other protocols get the same list back unchanged.
            if(_protocol == ObdiiProtocol.ISO15765)
            {
                var expectedEcuIndex = 0;

                int responseByteIndex = 0;

                var bytes = new List<byte>();

                foreach (var responseByte in response)
                {
                    // Byte 0 is always dropped and byte 4 is always kept.
                    if (responseByteIndex > 0)
                    {
                        if (responseByteIndex == 4)
                        {
                            bytes.Add(responseByte);
                        }
                        else
                        {
                            // Drops bytes equal to a running counter that goes from 0 to 0xF and
                            // then wraps to 0, advancing only on a match; bytes 0, 1 and 2 at
                            // positions 1 to 3 are all removed.
                            if (responseByte == expectedEcuIndex)
                            {
                                expectedEcuIndex = expectedEcuIndex == 0xF ? 0 : ++expectedEcuIndex;
                            }
                            else
                            {
                                bytes.Add(responseByte);
                            }
                        }
                    }
                 
                    responseByteIndex++;
                }

                return bytes;
            }

            return response;
        }


        private static string ExtractAsciiString(byte[] response)
        {
            // Each byte becomes one character, and bytes above 0x7F come out as '?'.
            return Encoding.ASCII.GetString(response);
        }
    }
}
