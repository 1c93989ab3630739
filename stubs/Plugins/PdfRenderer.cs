// Stand-in for the Paroxe PDF Renderer plug-in: page count and page sizes read with PdfPig; pages render as blank textures.
using System;
using UnityEngine;
using PigDocument = UglyToad.PdfPig.PdfDocument;

namespace Paroxe.PdfRenderer
{
    public class PDFDocument
    {
        readonly PigDocument doc;
        public bool IsValid { get; }

        public PDFDocument(string filePath)
        {
            try { doc = PigDocument.Open(filePath); IsValid = doc.NumberOfPages > 0; }
            catch (Exception) { IsValid = false; }
        }

        public int GetPageCount() => IsValid ? doc.NumberOfPages : 0;
        public int GetPageWidth(int pageIndex) => (int)Math.Round(doc.GetPage(pageIndex + 1).Width);
        public int GetPageHeight(int pageIndex) => (int)Math.Round(doc.GetPage(pageIndex + 1).Height);
        public PDFPage GetPage(int pageIndex) => new PDFPage(this, pageIndex);
    }

    public class PDFPage
    {
        public PDFDocument Document { get; }
        public int PageIndex { get; }
        public PDFPage(PDFDocument document, int pageIndex) { Document = document; PageIndex = pageIndex; }
    }

    public class PDFRenderer
    {
        public Texture2D RenderPageToTexture(PDFPage page, int width, int height) => new Texture2D(width, height);
    }
}
