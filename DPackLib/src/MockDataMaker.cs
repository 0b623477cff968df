/*
 * Fills DataPack objects with random content: a double in [0, 1), the current local time in ticks,
 * and a made-up word whose length is picked from 5 to 14. Words start with one random letter,
 * continue with consonant-vowel pairs and get a final consonant when one letter short.
 */
using System;

namespace DPackLib
{
    public class MockDataMaker
    {
        static Random rand = new Random();
        string[] cons = new string[] { "b", "c", "d", "f", "g", "h", "j", "k", "l",
   "m", "n", "p", "q", "r", "s", "t", "v", "w", "x", "y","z" };
        string[] vowel = new string[] { "a", "e", "i", "o", "u" };



        public DataPack CreateMockDataPack(string description)
        {
            return new DataPack() { Data = rand.NextDouble(), DateTimeTicks = DateTime.Now.Ticks, IsReturned = false, PackDescription = description, Message = GenerateMockWord(rand.Next(5, 15)) };
        }

        // creates mock data, random double
        public Double GenerateMockData()
        {
            return rand.NextDouble();
        }

        // creates a mock word with given number of letters
        public string GenerateMockWord(int length)
        {
            // Zero or negative lengths return this fixed text instead of a word.
            if (length < 1)
                return "Error !";
            string word = string.Empty;
            //check even or odd
            if (rand.Next() % 2 == 0)
                word = word + cons[rand.Next(0, cons.Length)];
            else
                word = word + vowel[rand.Next(0, vowel.Length)];


            for (int i = 1; i < length - 1; i += 2)
            {
                string tempCons = cons[rand.Next(0, cons.Length)];
                string tempVow = vowel[rand.Next(0, vowel.Length)];
                // A drawn "q" adds "qu" in place of q plus vowel, still two letters, so the length
                // count holds.
                if (tempCons == "q")
                    word += "qu";
                else
                    word = word + tempCons + tempVow;
            }

            // Even lengths end one short after the loop, e.g. length 6 gives 1 + 2 + 2 = 5
            // letters, so one consonant makes 6.
            if (word.Length < length)
                word += cons[rand.Next(0, cons.Length)];

            return word;
        }



    }
}
