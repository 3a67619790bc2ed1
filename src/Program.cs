using System;

namespace SaveUs
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the game.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            using (SaveUsGame game = new SaveUsGame())
            {
                game.Run();
            }
        }
    }
}
