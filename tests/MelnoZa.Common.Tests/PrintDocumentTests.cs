using System.Drawing;
using System.Drawing.Printing;
using Xunit;

namespace MelnoZa.Common.Tests
{
    public class PrintDocumentTests
    {
        /// <summary>A report whose page content records the area the page layout leaves it.</summary>
        private sealed class Report : MelnoZaPrintDocument
        {
            private Rectangle contentBounds;

            protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs args, out bool hasMorePages)
            {
                contentBounds = args.ContentBounds;
                return base.OnPrintPageContent(args, out hasMorePages);
            }

            public Rectangle PrintOnePage()
            {
                using (var bitmap = new Bitmap(850, 1100))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    OnBeginPrint(new PrintEventArgs());
                    OnPrintPage(new PrintPageEventArgs(graphics, new Rectangle(60, 30, 730, 1040), new Rectangle(0, 0, 850, 1100), DefaultPageSettings));
                    return contentBounds;
                }
            }
        }

        /// <summary>
        /// Run in the entry domain (the document reads the program's feature set): the content
        /// area of a page with only a company and model, then of one with every block filled.
        /// </summary>
        internal static string LayOutBareAndFullPages()
        {
            Rectangle bare = new Report { Company = "Acme Garage", VehicleModel = "Model" }.PrintOnePage();
            Rectangle full = new Report
            {
                Company = "Acme Garage", CompanyAddress = "1 Road", CompanyTelephone = "0123",
                VehicleModel = "Model", VehicleEngine = "2.0", VehicleYear = "2019", VehicleId = "VIN123",
                TestNotes = "Noise at 50 mph",
            }.PrintOnePage();
            return string.Join(",", bare.Top, bare.Bottom, full.Top, full.Bottom, full.Width);
        }

        // Needs a printer (CUPS with a queue; Mono throws InvalidPrinterException without one) and
        // 021's SimpleControl, whose constructor reads a hidden value (ArrayCache.GetInt32[0],
        // BUILD.md decision 1), so every page layout stops there in this source.
        [Fact(Skip = "SimpleControl's constructor needs a value this source hides (021 ArrayCache.GetInt32[0])")]
        public void ThePage_LaysOutHeaderCompanyVehicleAndNotes_AroundTheContent()
        {
            int[] r = System.Array.ConvertAll(EntryDomain.Run("print").Split(','), int.Parse);
            int bareTop = r[0], bareBottom = r[1], fullTop = r[2], fullBottom = r[3], width = r[4];

            // The content starts below the header, company and vehicle blocks and ends above the
            // notes and signature; more lines in those blocks leave it less room.
            Assert.True(bareTop > 30 + 35, "the content starts below the header");
            Assert.True(fullTop > bareTop, "address, telephone and vehicle lines push the content down");
            Assert.True(fullBottom < bareBottom, "the notes take room above the signature");
            Assert.True(fullBottom > fullTop);
            Assert.Equal(730, width);
        }
    }
}
