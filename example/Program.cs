/*
 * Sets up the standard start, plays e2-e4, polls until the computer has replied, then prints the
 * board.
 */
using System;
using System.Threading;

class Program
{
   static void Main()
   {
      Game g = new Game();
      string msg;
      g.NewGame(518);
      g.SetLevel(10);
      // 52 is e2 and 36 is e4.
      g.HumanMove(36*64+52, out msg);
      Console.WriteLine(msg);
      g.StartCompMove(false, out msg);
      while(!g.EndCompMove(out msg)) Thread.Sleep(10);
      Console.WriteLine(msg);
      for(int i=0;i<64;i++) Console.Write("PNBRQK.pnbrqk"[g.Board(i)]+(i%8==7 ? "\n" : ""));
   }
}
