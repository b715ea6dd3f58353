/*
 * Keeps a fixed catalogue of named SVG documents in memory and turns each one into an Android
 * Bitmap through FFImageLoading's SVG support, collecting the results in a shared static list. The
 * two methods must run in order: AddSvgs fills SvgStrings, then LoadIcons reads that list, renders
 * the entries one at a time and publishes name and bitmap pairs in Icons. Both lists and the
 * IconsLoaded flag are public static state shared with the rest of the app, so any reader sees
 * whatever the last call left there. Failures are handled per icon: a broken entry is logged and
 * skipped, and the run still ends by setting the flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Drawables;
using FFImageLoading.Svg.Platform;
using FFImageLoading.Work;
using TalreRo;
using Xamarin.Forms;

namespace TalreRo
{
    /// <summary>
    /// Holds no instance state; everything lives in static fields, so there is one catalogue and
    /// one set of bitmaps for the whole process, and two overlapping LoadIcons calls would both
    /// write into the same Icons field.
    /// </summary>
    public static class IconLoader
    {
        /// <summary>
        /// Set to true only at the end of LoadIcons, after the loop has tried every entry. It means
        /// the pass finished, not that every icon rendered. Nothing here sets it back to false, so
        /// once set it stays true through any later reload.
        /// </summary>
        public static bool IconsLoaded = false;
        /// <summary>
        /// Source catalogue read by LoadIcons. It starts as an empty list, so calling LoadIcons
        /// before AddSvgs renders nothing, leaves Icons empty and still sets IconsLoaded. Entries
        /// are (name, raw SVG text) pairs, and duplicate names are not checked.
        /// </summary>
        public static List<(string name, string svgString)> SvgStrings = new List<(string name, string svgString)>();

        /// <summary>
        /// Rendered output, in the same order as SvgStrings but with failed or null entries left
        /// out. A position here therefore need not match a position in SvgStrings, and the name is
        /// the only link back to the source entry. LoadIcons replaces this field with a new list,
        /// so code that kept a reference to the old list keeps seeing the old bitmaps.
        /// </summary>
        public static List<(string name, Bitmap bitmap)> Icons = new List<(string name, Bitmap bitmap)>();
        /// <summary>
        /// Rebuilds the catalogue from scratch with eighteen entries in a fixed order. Because it
        /// starts from a new list, calling it twice yields the same eighteen entries rather than
        /// thirty-six. It only stores text and does no parsing, so a malformed document is not
        /// noticed here; it shows up later as an exception or a null result inside LoadIcons.
        /// </summary>
        public static void AddSvgs()
        {
            // Assigning a new list rather than clearing the old one leaves any list obtained from
            // SvgStrings before this call unchanged, including one a running LoadIcons loop is
            // enumerating.
            SvgStrings = new List<(string name, string svgString)>();

            // Each entry is a name and a complete SVG document held as a C# string. In regular
            // literals like this one every attribute quote is escaped as \" so the markup reaches
            // the parser with plain double quotes.
            SvgStrings.Add(("Left arrow", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 119.85 113.85\"><defs><style>.cls-1{fill:none;stroke:#2b2523;stroke-miterlimit:10;stroke-width:11px;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"ICONA\"><polygon class=\"cls-1\" points=\"114.35 76.81 114.35 37.67 65.02 37.67 65.02 11.58 8.77 57.45 65.25 102.43 65.25 76.81 114.35 76.81\"/></g></g></svg>"));
            SvgStrings.Add(("Right arrow", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 119.85 113.85\"><defs><style>.cls-1{fill:none;stroke:#2b2523;stroke-miterlimit:10;stroke-width:11px;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"ICONA\"><polygon class=\"cls-1\" points=\"5.5 37.04 5.5 76.17 54.83 76.17 54.83 102.26 111.09 56.39 54.6 11.41 54.6 37.04 5.5 37.04\"/></g></g></svg>"));
            SvgStrings.Add(("Hazard warning", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 118.38 97.5\"><defs><style>.cls-1{fill:#1d1d1b;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"ICONA\"><path class=\"cls-1\" d=\"M60,0,0,97.5H118.38Zm-.08,14.25,45.45,75.86H13.23Z\"/><path class=\"cls-1\" d=\"M59.62,23.24,21,86.08H97.26Zm-.09,14.25,24.68,41.2h-50Z\"/></g></g></svg>"));
            // Verbatim literal: quotes are written doubled, and the real line breaks and tabs
            // between the source lines become part of the string. It also starts with an XML
            // declaration, a comment and a DOCTYPE ahead of the svg element, so the resolver
            // receives a whole XML file rather than a bare svg fragment.
            SvgStrings.Add(("Low beams", @"<?xml version=""1.0"" encoding=""iso-8859-1""?>
<!-- Uploaded to: SVG Repo, www.svgrepo.com, Generator: SVG Repo Mixer Tools -->
<!DOCTYPE svg PUBLIC ""-//W3C//DTD SVG 1.1//EN"" ""http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd"">
<svg fill=""#000000"" height=""800px"" width=""800px"" version=""1.1"" id=""Capa_1"" xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" 
	 viewBox=""0 0 211.399 211.399"" xml:space=""preserve"">
<g>
	<path d=""M182.327,44.824c-16.482-12.068-37.005-19.272-54.9-19.272c-18.011,0-31.322,7.262-39.563,21.583
		c-6.457,11.221-9.597,26.52-9.597,46.771c0,20.25,3.139,35.549,9.597,46.771c8.242,14.321,21.553,21.583,39.563,21.583
		c17.895,0,38.418-7.205,54.9-19.273c18.748-13.727,29.072-31.158,29.072-49.081C211.399,75.981,201.074,58.55,182.327,44.824z
		 M173.465,130.883c-13.795,10.101-31.437,16.376-46.039,16.376c-15.904,0-34.16-6.064-34.16-53.354
		c0-47.289,18.256-53.354,34.160-53.354c14.603,0,32.244,6.275,46.039,16.375c14.575,10.671,22.934,24.149,22.934,36.979
		C196.399,106.734,188.04,120.212,173.465,130.883z""/>
	<path d=""M60.703,33.943L4.148,62.22c-3.705,1.852-5.207,6.357-3.354,10.062c1.314,2.628,3.962,4.147,6.714,4.147
		c1.127,0,2.271-0.255,3.348-0.794l56.556-28.277c3.705-1.852,5.207-6.358,3.354-10.062C68.913,33.591,64.408,32.088,60.703,33.943z
		""/>
	<path d=""M60.703,61.297L4.148,89.575c-3.705,1.852-5.207,6.357-3.354,10.062c1.314,2.628,3.962,4.147,6.714,4.147
		c1.127,0,2.271-0.255,3.348-0.793l56.556-28.278c3.705-1.852,5.207-6.357,3.354-10.062C68.913,60.945,64.408,59.443,60.703,61.297z
		""/>
	<path d=""M60.703,88.651L4.148,116.928c-3.705,1.852-5.207,6.357-3.354,10.062c1.314,2.628,3.962,4.147,6.714,4.147
		c1.127,0,2.271-0.255,3.348-0.793l56.556-28.277c3.705-1.852,5.207-6.357,3.354-10.062C68.913,88.299,64.408,86.798,60.703,88.651z
		""/>
	<path d=""M60.703,116.005L4.148,144.284c-3.705,1.852-5.207,6.357-3.354,10.062c1.314,2.628,3.962,4.147,6.714,4.147
		c1.127,0,2.271-0.255,3.348-0.793l56.556-28.278c3.705-1.852,5.207-6.357,3.354-10.062
		C68.913,115.654,64.408,114.152,60.703,116.005z""/>
	<path d=""M60.703,143.36L4.148,171.638c-3.705,1.852-5.207,6.357-3.354,10.062c1.314,2.628,3.962,4.147,6.714,4.147
		c1.127,0,2.271-0.255,3.348-0.793l56.556-28.278c3.705-1.852,5.207-6.357,3.354-10.062
		C68.913,143.009,64.408,141.506,60.703,143.36z""/>
</g>
</svg>"));
            // Like most entries, the shapes get their fill from a class rule in an embedded style
            // block rather than from attributes on the paths, so the style block must stay inside
            // the string for the icon to be filled.
            SvgStrings.Add(("High beams", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 124.2 81.93\"><defs><style>.cls-1{fill:#1d1d1b;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"ICONA\"><path class=\"cls-1\" d=\"M110.38,12C102.55,5.58,92.14,1.63,80,.41c0,0-4.37-.33-5.27-.36L71.54,0a104.73,104.73,0,0,0-14,1A5.23,5.23,0,0,0,54,3.15c-7.62,10.72-8.28,30.45-8.22,38.44C46,58,49,72.09,54,79.3a5.22,5.22,0,0,0,3.88,2.24c3.11.26,6.16.39,9.12.39h0c.06,0,5.47-.16,6.1-.2,1-.06,3.25-.25,3.45-.27,32.63-3.23,47.63-22.95,47.64-41.4v0C124.19,29.3,119.29,19.35,110.38,12Zm3.37,28c0,12.26-9.62,25.29-30.35,29.78l-.26,0a75.65,75.65,0,0,1-14.31,1.56c-.57,0-1.14,0-1.72,0-1.86,0-3.77,0-5.71-.16-3-6.14-5-17.61-5.14-29.82C56.15,28.6,58.1,17.27,61.41,11A90.31,90.31,0,0,1,72,10.45l1.58,0,.74,0q.93,0,1.83.09l.45,0c11.14.74,20.45,4,27.15,9.48,6.45,5.31,10,12.4,10,20Z\"/><path class=\"cls-1\" d=\"M45.08,79.78H0V69.33H41.24A39.7,39.7,0,0,0,45.08,79.78ZM38.81,62.42H0V52H36.39C37.09,56.68,37.91,60.42,38.81,62.42ZM35.57,46.18H0V35.74H35.23A55.48,55.48,0,0,0,35.57,46.18Zm.22-17.51H0V18.23H38C36.83,22.7,36.35,25.52,35.79,28.67ZM40.11,12H0V1.56H45.21A43.05,43.05,0,0,0,40.11,12Z\"/></g></g></svg>"));

            // The embedded XML comment is part of the string and travels to the parser with the
            // markup; under SVG rules it does not change the drawn shape.
            SvgStrings.Add(("High coolant temperature", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 576 512\"><!--!Font Awesome Pro 6.7.2 by @fontawesome - https://fontawesome.com License - https://fontawesome.com/license (Commercial License) Copyright 2025 Fonticons, Inc.--><path fill=\"#141414\" d=\"M264 24c0-13.3 10.7-24 24-24l72 0c13.3 0 24 10.7 24 24s-10.7 24-24 24l-48 0 0 48 48 0c13.3 0 24 10.7 24 24s-10.7 24-24 24l-48 0 0 83.7c32.5 10.2 56 40.5 56 76.3c0 44.2-35.8 80-80 80s-80-35.8-80-80c0-35.8 23.5-66.1 56-76.3L264 120l0-96zm24 312a32 32 0 1 0 0-64 32 32 0 1 0 0 64zM111.9 286.1c17.8 15.4 41.2 28.5 65 32.6c2.4 18.1 9.1 34.9 19.1 49.3c-1.3 0-2.7 .1-4.1 .1c-34.6 0-67.9-14.3-96-33.8c-14.4 10-38 24-66.7 30.4c-12.9 2.9-25.8-5.2-28.7-18.2s5.2-25.8 18.2-28.7c22.2-5 44-16.8 61.2-31.7c9.1-8.1 22.8-8.1 31.9 0zM384 368c-1.3 0-2.7 0-4-.1c10-14.3 16.7-31.1 19.1-49.3c23.8-4.1 47.2-17.2 65-32.6c9.1-8.1 22.8-8.1 31.9 0c16.9 15.1 39.3 26.8 61.3 31.8c12.9 2.9 21.1 15.7 18.2 28.7s-15.7 21.1-28.7 18.2c-28.7-6.4-52.3-20.5-66.7-30.4c-28.1 19.5-61.4 33.8-96 33.8zm-272 62.1c21.5 18.6 51.2 33.9 80 33.9s58.5-15.3 80-33.9c9.1-8.1 22.8-8.1 31.9 0c21.6 18.6 51.2 33.9 80 33.9s58.5-15.3 80-33.9c9.1-8.1 22.8-8.1 31.9 0c16.9 15.1 39.3 26.8 61.3 31.8c12.9 2.9 21.1 15.7 18.2 28.7s-15.7 21.1-28.7 18.2c-28.7-6.4-52.3-20.5-66.7-30.4c-28.1 19.5-61.4 33.8-96 33.8s-67.9-14.3-96-33.8c-28.1 19.5-61.4 33.8-96 33.8s-67.9-14.3-96-33.8c-14.4 10-38 24-66.7 30.4c-12.9 2.9-25.8-5.2-28.7-18.2s5.2-25.8 18.2-28.7c22.2-5 44-16.8 61.2-31.7c9.1-8.1 22.8-8.1 31.9 0z\"/></svg>"));
            SvgStrings.Add(("Check engine light", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 640 512\"><!--!Font Awesome Pro 6.7.2 by @fontawesome - https://fontawesome.com License - https://fontawesome.com/license (Commercial License) Copyright 2025 Fonticons, Inc.--><path fill=\"#141414\" d=\"M424 112l-24 0-72 0 0 32 88 0 96 64 0 192 0 48-48 0-240 0-51.2-64L128 384l-48 0 0-48 0-56-32 0 0 72 0 24L0 376l0-24L0 160l0-24 48 0 0 24 0 72 32 0 0-40 0-48 48 0 32 0 32 0 88 0 0-32-72 0-24 0 0-48 24 0 192 0 24 0 0 48zM210.3 354l36.8 46L464 400l0-166.3L401.5 192 192 192l-32 0-32 0 0 144 44.8 0 23.1 0 14.4 18zM544 192l96 0 0 256-96 0 0-256zM324 212l0 20 0 56 0 20-40 0 0-20 0-56 0-20 40 0zM280 328l48 0 0 48-48 0 0-48z\"/></svg>"));
            SvgStrings.Add(("ESP off", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 97.49 102.75\"><defs><style>.cls-1{fill:#1d1d1b;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"ICONA\"><path class=\"cls-1\" d=\"M88.18,18.16c-3.17-.55-4.59-.44-5.36-3.61S79.32,0,68.6,0H38.14C27.43,0,24.69,11.37,23.93,14.55s-2.19,3.06-5.36,3.61-3.5,3.06-3.5,4.59.76,1.75,2.4,1.75a4.75,4.75,0,0,1,4.82,4.37c.22,3.28.22,3.39.54,10.07s3.94,7.21,3.94,7.21V56c0,.87-.11,1.53.77,1.53h6c1.2,0,1-.55,1-1.64v-7l1.09-3.61H71.12l1.09,3.61v7c0,1.09-.22,1.64,1,1.64h6c.88,0,.77-.66.77-1.53V46.15s3.61-.54,3.94-7.21.32-6.79.54-10.07a4.74,4.74,0,0,1,4.81-4.37c1.65,0,2.41-.22,2.41-1.75S91.35,18.7,88.18,18.16ZM52,20.56H28.52s.44-6,1.53-8.64S33.25,5.36,52,5.36s20.81,3.94,21.9,6.56,1.53,8.64,1.53,8.64Z\"/><path class=\"cls-1\" d=\"M18.27,102.75S0,95.09,0,87C0,75.08,33,76.82,33.38,68.44c.29-5.66-13-9.81-13-9.81H40.83s13.33,4.15,13,9.81C53.44,76.82,20.49,75.08,20.49,87c0,8.09,18.26,15.75,18.26,15.75Z\"/><path class=\"cls-1\" d=\"M61.89,102.75S43.62,95.09,43.62,87c0-11.92,32.95-10.18,33.38-18.56.29-5.66-13-9.81-13-9.81H84.45s13.330,4.15,13,9.81C97.06,76.82,64.11,75.08,64.11,87c0,8.09,18.27,15.75,18.27,15.75Z\"/></g></g></svg>"));
            SvgStrings.Add(("Park brake", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 131.6 111.46\"><defs><style>.cls-1{fill:#1d1d1b;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"ICONA\"><path class=\"cls-1\" d=\"M65.8,111.46c-31.13,0-56.46-25-56.46-55.73S34.67,0,65.8,0s56.45,25,56.45,55.73S96.93,111.46,65.8,111.46Zm0-105.37C38,6.09,15.43,28.36,15.43,55.73S38,105.37,65.8,105.37s50.36-22.27,50.36-49.64S93.57,6.09,65.8,6.09Zm38.38,102.4-3.53-5a58.82,58.82,0,0,0,24.86-47.8A58.08,58.08,0,0,0,101.44,8.51l3.61-4.91a64.46,64.46,0,0,1-.87,104.89Zm-79.36-1.94A64.43,64.43,0,0,1,24.49,5.18l3.79,4.76a58.34,58.34,0,0,0,.3,91.82Z\"/><path class=\"cls-1\" d=\"M45.2,88.08V24.89H69.35a59.35,59.35,0,0,1,9.73.6,19.47,19.47,0,0,1,7.9,3,15.64,15.64,0,0,1,5.13,6.1,19.11,19.11,0,0,1,1.94,8.62,19.32,19.32,0,0,1-5.19,13.65q-5.2,5.58-18.77,5.58H53.67V88.08Zm8.47-33.15H70.22q8.2,0,11.65-3t3.45-8.49a11.3,11.3,0,0,0-2-6.79A9.45,9.45,0,0,0,78,32.91,36.28,36.28,0,0,0,70,32.35H53.67Z\"/></g></g></svg>"));
            // Written as a regular literal with escape sequences for the carriage returns,
            // newlines and tabs. It carries the same kind of whitespace a multi-line verbatim
            // literal would, and whitespace between elements does not change the drawing.
            SvgStrings.Add(("Low fuel", "<svg fill=\"#000000\" height=\"800px\" width=\"800px\" version=\"1.1\" id=\"Capa_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" \r\n\t viewBox=\"0 0 229.449 229.449\" xml:space=\"preserve\">\r\n<g>\r\n\t<path d=\"M227.253,74.302l-35.177-35.177c-2.93-2.929-7.678-2.929-10.607,0c-2.929,2.929-2.929,7.678,0,10.606l21.999,21.999v84.452\r\n\t\tc0,7.334-5.966,13.301-13.3,13.301c-7.334,0-13.301-5.967-13.301-13.301v-20.657c0-13.008-8.825-23.988-20.801-27.284v-45.13\r\n\t\tV49.479c0-15.451-12.57-28.021-28.021-28.021H76.816c-15.451,0-28.021,12.57-28.021,28.021v13.633v50.811v79.07h-9.802\r\n\t\tc-4.143,0-7.5,3.358-7.5,7.5s3.357,7.5,7.5,7.5h126.874c4.143,0,7.5-3.358,7.5-7.5s-3.357-7.5-7.5-7.5h-9.801v-68.441\r\n\t\tc3.499,2.398,5.801,6.421,5.801,10.975v20.657c0,15.605,12.695,28.301,28.301,28.301c15.605,0,28.3-12.696,28.3-28.301V86.25\r\n\t\tc1.087,0.57,2.284,0.855,3.481,0.855c1.919,0,3.839-0.732,5.304-2.197C230.182,81.98,230.182,77.231,227.253,74.302z\r\n\t\t M63.795,70.611h77.272v35.811H63.795V70.611z M76.816,36.457h51.229c7.18,0,13.021,5.841,13.021,13.021v6.133H63.795v-6.133\r\n\t\tC63.795,42.298,69.637,36.457,76.816,36.457z M63.795,192.992v-71.57h77.272v71.57H63.795z\"/>\r\n\t<path d=\"M36.513,135.971c0-0.186-0.006-0.37-0.02-0.552l-0.001-42.432c0-3.034-1.827-5.769-4.63-6.929\r\n\t\tc-2.802-1.161-6.028-0.519-8.174,1.626L2.196,109.175C0.79,110.582,0,112.489,0,114.479c0,1.989,0.79,3.897,2.197,5.303\r\n\t\tl21.493,21.492c1.435,1.435,3.353,2.197,5.305,2.197c0.031,0,0.063,0,0.094-0.001C33.196,143.429,36.513,140.088,36.513,135.971z\"\r\n\t\t/>\r\n</g>\r\n</svg>"));
            // Another verbatim entry with its own XML declaration and DOCTYPE; as with the
            // low-beams entry, the doubled quotes become single quote characters in the resulting
            // string.
            SvgStrings.Add(("Fan", @"<?xml version=""1.0"" encoding=""iso-8859-1""?>
<!-- Uploaded to: SVG Repo, www.svgrepo.com, Generator: SVG Repo Mixer Tools -->
<!DOCTYPE svg PUBLIC ""-//W3C//DTD SVG 1.1//EN"" ""http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd"">
<svg fill=""#000000"" height=""800px"" width=""800px"" version=""1.1"" id=""Capa_1"" xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" 
	 viewBox=""0 0 164.97 164.97"" xml:space=""preserve"">
<path d=""M153.679,103.607c-7.948-6.581-16.133-7.965-23.354-9.186c-4.795-0.811-8.715-1.483-12.168-3.469
	c19.313-4.195,33.809-14.162,41.238-28.565c7.123-13.809,6.648-30.314-1.299-45.279c-4.818-9.086-15.28-15.717-26.651-16.893
	c-10.926-1.129-21.093,2.913-27.905,11.106c-6.58,7.948-7.964,16.133-9.185,23.354c-0.805,4.761-1.474,8.658-3.426,12.093
	c-4.191-19.323-14.16-33.826-28.567-41.259C48.553-1.614,32.048-1.141,17.08,6.806C7.993,11.626,1.362,22.088,0.186,33.461
	C-0.943,44.386,3.1,54.552,11.292,61.363c7.949,6.581,16.134,7.965,23.355,9.186c4.796,0.811,8.716,1.483,12.17,3.47
	c-19.314,4.194-33.81,14.161-41.24,28.564c-7.123,13.809-6.649,30.314,1.298,45.28c4.819,9.087,15.282,15.718,26.655,16.893
	c1.206,0.125,2.401,0.187,3.585,0.187c9.542,0,18.257-4.005,24.316-11.292c6.581-7.948,7.965-16.133,9.186-23.354
	c0.805-4.761,1.474-8.659,3.426-12.094c4.191,19.323,14.16,33.826,28.567,41.258c6.499,3.353,13.594,5.022,20.846,5.022
	c8.157,0,16.512-2.113,24.435-6.32c9.087-4.819,15.717-15.282,16.893-26.655C165.913,120.584,161.87,110.418,153.679,103.607z
	 M82.485,101.144c-10.289,0-18.66-8.371-18.66-18.659s8.371-18.659,18.66-18.659s18.66,8.371,18.66,18.659
	S92.774,101.144,82.485,101.144z M109.144,37.175c1.038-6.138,1.934-11.439,5.938-16.276c4.861-5.845,11.371-6.121,14.818-5.764
	c6.335,0.655,12.48,4.356,14.945,9.005c5.692,10.717,6.125,21.858,1.218,31.371c-5.252,10.183-15.963,17.376-30.521,20.663
	c-1.572-8.248-6.161-15.437-12.575-20.372C107.048,49.493,108.184,42.849,109.144,37.175z M20.87,49.82
	c-5.845-4.86-6.12-11.369-5.763-14.816c0.655-6.337,4.356-12.482,9.005-14.947c10.719-5.691,21.861-6.123,31.372-1.217
	c10.199,5.261,17.4,15.997,20.679,30.59c-8.23,1.571-15.403,6.147-20.335,12.54c-6.324-4.108-12.99-5.249-18.68-6.211
	C31.009,54.721,25.707,53.825,20.87,49.82z M55.827,127.795c-1.038,6.138-1.935,11.439-5.94,16.277
	c-4.86,5.845-11.373,6.12-14.815,5.763c-6.336-0.655-12.482-4.356-14.947-9.004c-5.692-10.718-6.124-21.859-1.217-31.372
	c5.252-10.182,15.962-17.376,30.52-20.661c1.572,8.248,6.162,15.436,12.576,20.371C57.923,115.477,56.786,122.122,55.827,127.795z
	 M149.864,129.966c-0.655,6.337-4.356,12.482-9.004,14.947c-10.719,5.692-21.859,6.124-31.373,1.217
	c-10.199-5.261-17.4-15.997-20.678-30.591c8.23-1.571,15.403-6.146,20.335-12.541c6.324,4.109,12.99,5.25,18.679,6.212
	c6.138,1.038,11.439,1.934,16.277,5.939C149.945,120.01,150.22,126.519,149.864,129.966z""/>
</svg>"));
            // Carries explicit width and height attributes alongside its viewBox, while the
            // entries built on a style block give only a viewBox. The call in LoadIcons passes no
            // target size, so the attributes inside each document are the only size information
            // handed to the resolver.
            SvgStrings.Add(("Battery", "<svg fill=\"#000000\" height=\"800px\" width=\"800px\" version=\"1.1\" id=\"Capa_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" \r\n\t viewBox=\"0 0 233.393 233.393\" xml:space=\"preserve\">\r\n<g>\r\n\t<path d=\"M225.893,59.673H7.5c-4.143,0-7.5,3.358-7.5,7.5v129.807c0,4.142,3.357,7.5,7.5,7.5h218.393c4.143,0,7.5-3.358,7.5-7.5\r\n\t\tV67.173C233.393,63.031,230.035,59.673,225.893,59.673z M218.393,189.479H15V74.673h203.393V189.479z\"/>\r\n\t<path d=\"M35.184,139.575h43.064c4.143,0,7.5-3.358,7.5-7.5c0-4.142-3.357-7.5-7.5-7.5H35.184c-4.143,0-7.5,3.358-7.5,7.5\r\n\t\tC27.684,136.217,31.041,139.575,35.184,139.575z\"/>\r\n\t<path d=\"M155.145,139.575h14.033v14.033c0,4.142,3.357,7.5,7.5,7.5c4.143,0,7.5-3.358,7.5-7.5v-14.033h14.031\r\n\t\tc4.143,0,7.5-3.358,7.5-7.5c0-4.142-3.357-7.5-7.5-7.5h-14.031v-14.031c0-4.142-3.357-7.5-7.5-7.5c-4.143,0-7.5,3.358-7.5,7.5\r\n\t\tv14.031h-14.033c-4.143,0-7.5,3.358-7.5,7.5C147.645,136.217,151.002,139.575,155.145,139.575z\"/>\r\n\t<path d=\"M35.184,43.913h43.064c4.143,0,7.5-3.358,7.5-7.5s-3.357-7.5-7.5-7.5H35.184c-4.143,0-7.5,3.358-7.5,7.5\r\n\t\tS31.041,43.913,35.184,43.913z\"/>\r\n\t<path d=\"M155.145,43.913h43.064c4.143,0,7.5-3.358,7.5-7.5s-3.357-7.5-7.5-7.5h-43.064c-4.143,0-7.5,3.358-7.5,7.5\r\n\t\tS151.002,43.913,155.145,43.913z\"/>\r\n</g>\r\n</svg>"));
            // Unlike most entries, the colour is set by a fill attribute on each path, and the
            // root svg element carries an inline style attribute. The loader passes all of this
            // through unchanged.
            SvgStrings.Add(("Transmission error", "<svg class=\"svg-icon\" style=\"width: 1em;height: 1em;vertical-align: middle;fill: currentColor;overflow: hidden;\" viewBox=\"0 0 1024 1024\" version=\"1.1\" xmlns=\"http://www.w3.org/2000/svg\"><path d=\"M512 923.008c-100.384 0-200.768-38.208-277.184-114.624-152.832-152.832-152.832-401.536 0-554.368 152.832-152.832 401.536-152.832 554.368 0 152.832 152.832 152.832 401.536 0 554.368-76.416 76.416-176.8 114.624-277.184 114.624z m0-726.048c-85.632 0-171.264 32.608-236.448 97.792-130.368 130.368-130.368 342.528 0 472.928 130.368 130.4 342.528 130.4 472.928 0 130.368-130.368 130.368-342.528 0-472.928-65.216-65.184-150.848-97.792-236.48-97.792z\" fill=\"#ED0303\" /><path d=\"M570.4 160H454.4l17.184-80h81.632zM375.36 180.96L274.912 238.976l-25.12-77.888 70.688-40.832zM216.96 296.64l-57.984 100.448-60.704-54.88 40.8-70.688zM137.6 476V592l-80-17.184v-81.632zM158.56 671.04l58.016 100.448-77.888 25.12-40.832-70.688zM274.24 829.44l100.448 57.984-54.88 60.704-70.688-40.8zM453.6 908.8H569.6l-17.184 80h-81.632zM648.64 887.84l100.448-58.016 25.12 77.888-70.688 40.832zM807.04 772.16l57.984-100.448 60.704 54.88-40.8 70.688zM886.4 592.8V476.8l80 17.184v81.632zM865.44 397.76l-58.016-100.448 77.888-25.12 40.832 70.688zM749.76 239.36l-100.448-57.984 54.88-60.704 70.688 40.8zM551.552 602.88v-279.296c0-52.256-81.216-52.352-81.216 0v279.296c-0.032 52.256 81.216 52.352 81.216 0z\" fill=\"#ED0303\" /><path d=\"M510.944 730.528m-50.272 0a50.272 50.272 0 1 0 100.544 0 50.272 50.272 0 1 0-100.544 0Z\" fill=\"#ED0303\" /></svg>"));
            SvgStrings.Add(("Power", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 54.76 116.93\"><defs><style>.cls-1{fill:#1d1d1b;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"Layer_1-2\" data-name=\"Layer 1\"><polygon class=\"cls-1\" points=\"31.29 101.88 41.06 61.48 0 79.58 16.95 0 38.25 0 16.3 63.9 54.76 47.02 36.54 102.97 43.45 104.39 30.4 116.93 24.37 100.44 31.29 101.88\"/></g></g></svg>"));
            SvgStrings.Add(("Gearbox mode", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 86.97 102.06\"><defs><style>.cls-1{fill:none;stroke:#231f20;stroke-miterlimit:10;stroke-width:4.3px;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"Layer_1-2\" data-name=\"Layer 1\"><path class=\"cls-1\" d=\"M77.44,2.15a7.39,7.39,0,0,0-7.39,7.39v34.1H50.87V9.54a7.39,7.39,0,1,0-14.77,0v34.1H16.92V9.54a7.39,7.39,0,1,0-14.77,0v83a7.39,7.39,0,1,0,14.77,0V58.42H36.1v34.1a7.39,7.39,0,1,0,14.77,0V58.42H70.05v34.1a7.39,7.39,0,1,0,14.77,0v-83A7.38,7.38,0,0,0,77.44,2.15Z\"/></g></g></svg>"));
            SvgStrings.Add(("Slow speed", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 131.73 61.1\"><defs><style>.cls-1{fill:none;stroke:#010101;stroke-linejoin:bevel;stroke-width:0.28px;}.cls-2{fill:#231f20;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"Layer_1-2\" data-name=\"Layer 1\"><line class=\"cls-1\" x1=\"2.33\" y1=\"32.43\" x2=\"4.91\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"7.36\" y1=\"32.43\" x2=\"15.55\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"18.01\" y1=\"32.43\" x2=\"20.58\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"23.04\" y1=\"32.43\" x2=\"31.11\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"33.68\" y1=\"32.43\" x2=\"36.26\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"38.71\" y1=\"32.43\" x2=\"46.78\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"49.36\" y1=\"32.43\" x2=\"51.81\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"54.39\" y1=\"32.43\" x2=\"62.57\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"65.03\" y1=\"32.43\" x2=\"67.49\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"70.06\" y1=\"32.43\" x2=\"78.13\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"80.7\" y1=\"32.43\" x2=\"83.16\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"85.73\" y1=\"32.43\" x2=\"93.81\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"96.38\" y1=\"32.43\" x2=\"98.83\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"101.29\" y1=\"32.43\" x2=\"109.48\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"112.05\" y1=\"32.43\" x2=\"114.51\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"116.96\" y1=\"32.43\" x2=\"125.15\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"127.61\" y1=\"32.43\" x2=\"130.18\" y2=\"32.43\"/><line class=\"cls-1\" x1=\"66.26\" y1=\"48.83\" x2=\"66.26\" y2=\"46.45\"/><line class=\"cls-1\" x1=\"66.26\" y1=\"43.95\" x2=\"66.26\" y2=\"36\"/><line class=\"cls-1\" x1=\"66.26\" y1=\"33.62\" x2=\"66.26\" y2=\"31.24\"/><line class=\"cls-1\" x1=\"66.26\" y1=\"28.74\" x2=\"66.26\" y2=\"20.91\"/><line class=\"cls-1\" x1=\"66.26\" y1=\"18.41\" x2=\"66.26\" y2=\"16.03\"/><line class=\"cls-1\" x1=\"66.26\" y1=\"13.53\" x2=\"66.26\" y2=\"5.7\"/><line class=\"cls-1\" x1=\"66.26\" y1=\"3.21\" x2=\"66.26\" y2=\"0.82\"/><path class=\"cls-2\" d=\"M131.7,30.3c-.09-.23-.35-.35-.77-.35a3.34,3.34,0,0,0-.51,0c-.77.17-2.56.78-4.63,1.48-3.86,1.32-9.14,3.11-11,3.11-.44,0-.54-.1-.55-.14s0-.26.51-.83c.23-.3.47-.57.7-.83.67-.76,1.25-1.42,1.15-2.2s-.7-1.44-2-2.35a19.92,19.92,0,0,0-1.83-1.42c-1.37-1-2.46-1.77-5.34-5.87-.34-.57-.67-1.130-1-1.67-5.6-9.46-9.3-15.71-20-17.87l-.4,0A188.93,188.93,0,0,0,66.3,0C62.69,0,59,.19,54.9.58A29.52,29.52,0,0,0,40.19,8a26.26,26.26,0,0,0-5.08,6.31,39.56,39.56,0,0,1-6.45,8.13c-.6.37-1.21.72-1.81,1.06a25.67,25.67,0,0,0-3.63,2.32s0,0,0,0a2.24,2.24,0,0,0,.42,2.5c.29.43.53.8.46,1.15a1.16,1.16,0,0,1-.54.64,20.08,20.08,0,0,0-11.4-3.47A23.89,23.89,0,0,0,1.45,29.27l0,0A4.44,4.44,0,0,0,0,32.89c.27,3,3.63,5.68,4.66,6.43a13.65,13.65,0,0,0,6.59,2c.91-.08,1.9-.13,3-.13A46.89,46.89,0,0,1,26.92,43c4.59,1.39,8.42,2.64,8.92,3.88s.06,3.53-1.28,6.15a14.15,14.15,0,0,1-2.81,3.55,4.86,4.86,0,0,0-1.51,2c-.2,1.17-.18,1.9,0,2.17a.29.29,0,0,0,.22.11L43,61h0a.12.12,0,0,0,.12-.07A34.82,34.82,0,0,0,45.47,56a23.45,23.45,0,0,0,1-3.66,4.82,4.82,0,0,1,.59-1.89,3.15,3.15,0,0,1,1.19-.16,52.63,52.63,0,0,1,5.27.5,113.19,113.19,0,0,0,13.75,1.05c.68,0,1.36,0,2,0s1.63,0,2.93,0a92.61,92.61,0,0,0,11-.48,27.78,27.78,0,0,0,4.34-1,18.94,18.94,0,0,1,3.21-.76A6.8,6.8,0,0,1,91,54.15a9.34,9.34,0,0,1-2.6,3.4c-.44.41-.64.6-.67.75a3.31,3.31,0,0,0,.16,2.52.75.75,0,0,0,.59.28H101a.13.13,0,0,0,.12-.07,19,19,0,0,0,1.47-4.72,15.24,15.24,0,0,0,.28-4.92,36.42,36.42,0,0,1-.08-4.13c.07-2.23,6.49-4.51,12.7-6.71,1.46-.52,3-1.06,4.35-1.58,6.46-2.45,7.12-3.17,7.6-3.69a2.39,2.39,0,0,1,.22-.23c2.71-2.39,4.33-4,4-4.74\"/></g></g></svg>"));
            SvgStrings.Add(("Wipers", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 129.4 88.89\"><defs><style>.cls-1{fill:none;stroke:#010101;stroke-linejoin:bevel;stroke-width:0.28px;}.cls-2{fill:#231f20;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"Layer_1-2\" data-name=\"Layer 1\"><line class=\"cls-1\" x1=\"16.2\" y1=\"39.76\" x2=\"18.78\" y2=\"39.76\"/><line class=\"cls-1\" x1=\"110.25\" y1=\"39.76\" x2=\"112.7\" y2=\"39.76\"/><line class=\"cls-1\" x1=\"64.45\" y1=\"86.58\" x2=\"64.45\" y2=\"84.08\"/><line class=\"cls-1\" x1=\"64.45\" y1=\"81.7\" x2=\"64.45\" y2=\"73.87\"/><path class=\"cls-2\" d=\"M94.35,72.74,129.4,19.27A118.15,118.15,0,0,0,0,19.31L35.06,72.79a51.82,51.82,0,0,1,17.85-7.55l6.37,13.55a5.68,5.68,0,0,0-1,3.59,6.5,6.5,0,1,0,13,0A6.19,6.19,0,0,0,65.49,76L60.08,64.17c1.61-.14,3-.24,4.66-.24a53.91,53.91,0,0,1,29.61,8.81m-57-9.24-27.56-42A108.11,108.11,0,0,1,28.44,13L49.91,58.76a57.35,57.35,0,0,0-12.6,4.74m19.43-6L35,11h0A105.91,105.91,0,0,1,64.74,6.92a110.67,110.67,0,0,1,54.91,14.5L92.13,63.47A60.83,60.83,0,0,0,64.74,57a62.14,62.14,0,0,0-8,.51\"/></g></g></svg>"));
            // Last entry. The position of each Add decides the order in which LoadIcons renders
            // the icons and, apart from skipped ones, the order they take in Icons.
            SvgStrings.Add(("Horn", "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 124.95 75.78\"><defs><style>.cls-1{fill:none;stroke:#010101;stroke-linejoin:bevel;stroke-width:0.28px;}.cls-2{fill:#231f20;}</style></defs><title>Asset 1</title><g id=\"Layer_2\" data-name=\"Layer 2\"><g id=\"Layer_1-2\" data-name=\"Layer 1\"><line class=\"cls-1\" y1=\"36.19\" x2=\"8.19\" y2=\"36.19\"/><line class=\"cls-1\" x1=\"10.65\" y1=\"36.19\" x2=\"13.22\" y2=\"36.19\"/><line class=\"cls-1\" x1=\"15.68\" y1=\"36.19\" x2=\"23.75\" y2=\"36.19\"/><line class=\"cls-1\" x1=\"57.67\" y1=\"36.19\" x2=\"60.12\" y2=\"36.19\"/><line class=\"cls-1\" x1=\"62.7\" y1=\"36.19\" x2=\"70.77\" y2=\"36.19\"/><line class=\"cls-1\" x1=\"73.34\" y1=\"36.19\" x2=\"75.8\" y2=\"36.19\"/><line class=\"cls-1\" x1=\"120.25\" y1=\"36.19\" x2=\"122.82\" y2=\"36.19\"/><line class=\"cls-1\" x1=\"58.9\" y1=\"37.38\" x2=\"58.9\" y2=\"34.99\"/><path class=\"cls-2\" d=\"M.15,0V61.49H7.31l1.18-8.21L12,46.14l5.76-5.78,8.09-4.09,9.84-1.55H56.49v2H40.88L34.62,38l-5.2,3.52-3.93,5.34-2.07,6.41.12,6.64,2.22,6.18,3.88,5.06,5.07,3.35,6.17,1.26H94.15l6.25-1.29L105.63,71l3.93-5.36,2.07-6.42-.13-6.57-2.19-6.17-4-5.18L100,37.84l-5.84-1.13H78.55v-2h39.24v6.33H125V20.44h-7.16v6.33H35.72l-10-1.6-8.18-4.23L11.8,15l-3.36-7L7.31,0Zm94,44.67,4.36.92,3.18,2.46,2.09,3.84.68,4.75-.92,4.65-2.2,3.55-3,2.15-4.18.84H40.88l-4.34-.92-3.19-2.47-2.1-3.83-.66-4.74.91-4.66,2.21-3.56,3-2.13,4.17-.85Z\"/></g></g></svg>"));

        }
        /// <summary>
        /// Renders the catalogue sequentially: each entry is awaited before the next one starts, so
        /// total time is the sum of all loads and Icons keeps the catalogue order. It is expected
        /// to run after AddSvgs and enumerates the SvgStrings list that is in the field when the
        /// loop starts. Because it returns a Task, callers that need the bitmaps must await it or
        /// check IconsLoaded. Code after an await may resume on a different thread, depending on
        /// the caller's context.
        /// </summary>
        public static async Task LoadIcons()
        {
            // Logged before any work, so the log shows the start even when every icon then fails.
            Activity1.act.AddLog("Loading icons");
            // A fresh list for each run, so a reload replaces earlier results instead of appending
            // to them. Between this line and the first Add, readers of Icons see an empty list.
            Icons = new List<(string name, Bitmap bitmap)>();
            // The loop enumerates the list directly, so SvgStrings must not be changed in place by
            // Add or Remove while the loop is suspended at an await. Otherwise the enumerator
            // throws on its next step, outside the try block, and the exception escapes this
            // method. AddSvgs swaps in a new list instead of editing the old one, so it does not
            // trigger this.
            foreach ((string name, string svgString) icon in SvgStrings)
            {
                // The try covers one entry at a time, so a failure costs only that icon and the
                // loop moves on to the next.
                try
                {
                    // Written before the load starts. If the process stops during a load, the last
                    // name on the console identifies the entry being rendered.
                    Console.WriteLine(icon.name);
                    // DataEncodingType.RAW makes LoadString treat the string itself as the image
                    // data rather than as a path or URL. SvgDataResolver turns that SVG text into
                    // a bitmap, and AsBitmapDrawableAsync completes with the drawable. A failing
                    // load surfaces here as an exception, which the catch below handles.
                    SelfDisposingBitmapDrawable svgImage = await ImageService.Instance
                        .LoadString(icon.svgString, DataEncodingType.RAW)
                        .WithCustomDataResolver(new SvgDataResolver())
                        .AsBitmapDrawableAsync();
                    // A null drawable is skipped without any log entry, unlike an exception, so
                    // such an icon is missing from Icons with no trace in the log.
                    if (svgImage != null)
                    {

                        // Only the Bitmap is kept, paired with the catalogue name; the drawable
                        // wrapper itself is not stored. It is marked as displayed, so the image
                        // cache does not recycle the bitmap when it evicts or reuses the drawable.
                        svgImage.SetIsDisplayed(true);
                        Icons.Add((icon.name, svgImage.Bitmap));
                    }
                }
                catch (Exception)
                {
                    // The exception object is discarded and only the icon name is logged, after
                    // which the loop continues with the next entry.
                    Activity1.act.AddLog("Unabel to import " + icon.name);

                }
            }
            // Reached after every entry has been tried, whether or not some or all of them failed.
            Activity1.act.AddLog("Icons loaded");
            // Set after the loop, so it follows the last Add to Icons. It is not withheld when
            // entries fail; a caller that needs a particular icon must still look for its name in
            // Icons.
            IconsLoaded = true;
        }
    }
}
