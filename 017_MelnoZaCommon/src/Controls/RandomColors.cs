using System;
using System.Collections.Generic;
using System.Drawing;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Colours for plot traces; an index always maps to the same colour once created, with random
    /// ones added on demand.
    /// </summary>
    public static class RandomColors
    {
        public static Color GetColor(int index)
        {
            // Grows the list until the index exists; a negative index reaches the indexer and
            // throws.
            while (index >= m_Colors.Count)
                AddColor();

            return m_Colors[index];
        }

        static readonly List<Color> m_Colors = new List<Color>();
        static readonly Random m_rand = new Random();

        static RandomColors()
        {
            PopulateColorListWithSomePredefinedColors();
        }

        /// <summary>
        /// Public and adds without clearing, so calling it again appends duplicates after the
        /// existing entries.
        /// </summary>
        public static void PopulateColorListWithSomePredefinedColors()
        {
            m_Colors.Add(Color.Blue);
            m_Colors.Add(Color.Red);
            m_Colors.Add(Color.Green);
            m_Colors.Add(Color.Orange);
            m_Colors.Add(Color.Violet);
            m_Colors.Add(Color.Indigo);
            m_Colors.Add(Color.Lime);
        }

        static void AddColor()
        {
            Color color = GetRandomColor();
            m_Colors.Add(color);
        }

        /// <summary>
        /// Rejects near-black (all channels under 48) and near-white (all over 208) colours.
        /// </summary>
        static bool ColourIsAllowed(int R, int G, int B)
        {
            int minMaxEve = 48;
            int maxMinEve = 46 + 162;

            bool allUnderMinMaxEve = (R < minMaxEve && G < minMaxEve && B < minMaxEve);
            bool allOverMaxMinEve = (R > maxMinEve && G > maxMinEve && B > maxMinEve);
            if (allUnderMinMaxEve | allOverMaxMinEve)
                return false;

            for (int i = 0; i < 256; i++)
            {   //make sur each colour is far away from grayscale, which tend to look all the same
                // Any grey i with summed channel distance under 64 rejects it, e.g. (100,110,120)
                // is within 30 of grey 110.
                if ((System.Math.Abs(R - i) + System.Math.Abs(G - i) + System.Math.Abs(B - i)) < (2 * 32))
                    return false;
            }
            return true;
        }

        static Color GetRandomColor()
        {
            int R = 0;
            int G = 0;
            int B = 0;
            // After 30 failed tries the last random colour is used even if it was rejected.
            int nRetry = 30;//ensures we will exit loop at some stage

            while (nRetry > 0)
            {
                nRetry--;
                R = m_rand.Next(0, 256);//use System.Random
                G = m_rand.Next(0, 256);
                B = m_rand.Next(0, 256);
                //a generic method of avoiding colours too close together
                if (ColourIsAllowed(R, G, B))
                    break; // we've got a good colour
                //else generate a new random colour and try again
            }
            return Color.FromArgb(255, R, G, B);
        }
    }
}
