/*
 * Runs the ISO 22900-2 D-PDU API end to end and checks how ExpectedResponseData handles its
 * pattern and mask. The first test finds the single API and its single module. It opens a logical
 * link for the named protocol and bus and subscribes to ResultNotification before Connect. It then
 * starts a send-receive primitive and waits on a BlockingCollection that the notification handler
 * fills. The second test shows that a longer pattern makes the older, shorter mask unreadable.
 */
using System;
using System.Collections.Concurrent;
using Velbebex.Automotive.Iso22900;
using Velbebex.Automotive.Iso22900.Data;
using Velbebex.Automotive.Windows;
using Xunit;

namespace VehicleCommunication.Tests
{
    /// <summary>
    /// ISO 22900-2 D-PDU API (020) found through 008's Iso22900Windows.
    /// </summary>
    [Collection("Vehicle")]
    public class Iso22900Tests
    {
        [Fact]
        public void DiscoverApi_ModuleLogicalLinkAndComPrimitive_GiveTheEcusAnswer()
        {
            using (var api = Assert.Single(new Iso22900Windows().DiscoverApi()))
            {
                Assert.Equal("VELBEBEX_SIM_DPDU", api.Name);
                var information = Assert.Single(api.GetModuleInformation());
                Assert.Equal("Velbebex simulated MVCI module", information.VendorModuleName);

                using (var module = api.GetModule(information))
                {
                    var protocol = api.GetObjectId(ObjectType.Protocol, "ISO_15765_3_on_ISO_15765_2");
                    var bus = api.GetObjectId(ObjectType.BusType, "ISO_11898_2_DWCAN");
                    using (var link = module.CreateComLogicalLink(protocol, bus, new InterfacePin[0]))
                    {
                        var answers = new BlockingCollection<byte[]>();
                        // The handler only queues the result data, and the test thread blocks on
                        // TryTake until it arrives.
                        link.ResultNotification += (sender, e) => answers.Add(e.Result.Data);
                        link.Connect();

                        // Pattern 41 0C under an all-ones mask accepts only a response that starts
                        // with those two bytes, the positive reply to service 01 PID 0C.
                        var positiveEngineSpeed = new ExpectedResponseData { ResponseType = ResponseType.Positive, AcceptanceId = 1 };
                        positiveEngineSpeed.PatternData = new byte[] { 0x41, 0x0C };
                        positiveEngineSpeed.MaskData = new byte[] { 0xFF, 0xFF };
                        using (link.StartComPrimitive(ComPrimitiveType.SendReceive, new byte[] { 0x01, 0x0C }, new[] { positiveEngineSpeed }))
                        {
                            // Waits at most 5000 ms, so a missing answer fails the assert instead
                            // of hanging the test.
                            Assert.True(answers.TryTake(out var answer, 5000));
                            // 1726 rpm = 6904 / 4 = 0x1AF8.
                            Assert.Equal(new byte[] { 0x41, 0x0C, 0x1A, 0xF8 }, answer);
                        }
                    }
                }
            }
        }

        [Fact]
        public void LongerPatternAfterTheMask_LeavesNoMaskOfTheOldSize()
        {
            var response = new ExpectedResponseData();
            response.PatternData = new byte[] { 0x41 };
            response.MaskData = new byte[] { 0xFF };
            response.PatternData = new byte[] { 0x41, 0x0C, 0x1A };
            // The one-byte mask no longer fits: it is not read as three bytes.
            Assert.Throws<ArgumentNullException>(() => response.MaskData);
            response.Dispose();
        }
    }
}
