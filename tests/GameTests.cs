/*
 * xUnit tests drive Game from the standard setup, typing moves as coordinate text such as e2e4 and
 * checking result codes, messages, squares and ranks. Each test gets a fresh instance, so the
 * constructor's NewGame(518) starts every test anew.
 */
using System.IO;
using System.Threading;
using Xunit;

public class GameTests
{
   Game g = new Game();
   string msg;

   public GameTests() { g.NewGame(518); }

   string Play(string moves)
   {
      int r = 0;
      // e2e4 gives from 4+6*8=52 and to 4+4*8=36, sent as 36*64+52; only the last move's result is
      // returned.
      foreach(string m in moves.Split(' ')) r = g.HumanMove((m[2]-'a'+('8'-m[3])*8)*64+m[0]-'a'+('8'-m[1])*8, out msg);
      return r+" "+msg;
   }
   /// <summary>
   /// Row 0 is rank 8 and row 7 is rank 1.
   /// </summary>
   string Rank(int row) { string s = ""; for(int i=0;i<8;i++) s += "PNBRQK.pnbrqk"[g.Board(row*8+i)]; return s; }
   string Comp(bool canundo)
   {
      g.StartCompMove(canundo, out msg);
      // While the computer thinks, a human move is expected to be refused with -1.
      Assert.Equal("-1 Прагматик думает", Play("a2a3"));
      while(!g.EndCompMove(out msg)) Thread.Sleep(10);
      return msg;
   }

   [Fact] public void NewGame()
   {
      Assert.Equal(6, new Game().Board(0));
      Assert.Equal("rnbqkbnrRNBQKBNR", Rank(0)+Rank(7));
   }
   [Fact] public void HumanMove()
   {
      Assert.Equal("-1 Некорректно e2-e5", Play("e2e5"));
      Assert.Equal("0 e2-e4 36 52", Play("e2e4")+" "+g.LastCoord1()+" "+g.LastCoord2());
   }
   [Fact] public void Castling()
   {
      Assert.StartsWith("-1", Play("e1g1"));
      // Here the black bishop on a6 attacks f1, which the king must cross.
      Assert.StartsWith("-1", Play("e2e4 b7b6 g2g3 c8a6 g1f3 e7e6 f1h3 d7d6 e1g1"));
      Assert.Equal("0 O-O", Play("d2d3 f8e7 e1g1"));
      // Black's king has moved, so its castling is refused.
      Assert.StartsWith("-1", Play("g8f6 b1c3 e8f8 c1e3 f8e8 d1d2 e8g8"));
      g.NewGame(0);
      // Start 0 puts BBQNNRKR on rank 1; long castling is typed as the king's g1 to c1.
      Assert.Equal("0 O-O-O BBKR...R", Play("d1c3 d8c6 e1f3 e8f6 d2d4 c6d8 c1d2 d8c6 g1c1")+" "+Rank(7));
   }
   [Fact] public void EnPassantAndPromotion()
   {
      Play("e2e4 a7a6 e4e5 d7d5 e5d6");
      Assert.Equal("p..P............", Rank(2)+Rank(3));
      g.NewGame(518);
      Play("h2h4 g7g5 h4g5 h7h5 g5g6 h5h4 g6g7 h4h3 g7h8");
      Assert.Equal(4, g.Board(7));
   }
   [Fact] public void MateAndStalemate()
   {
      Assert.Equal("1 d8-h4", Play("f2f3 e7e5 g2g4 d8h4"));
      // After mate, starting a computer move is expected to fail.
      Assert.False(g.StartCompMove(false, out msg));
      Assert.Equal("Мат белым", msg);
      g.NewGame(518);
      Assert.Equal("2 c8-e6", Play("e2e3 a7a5 d1h5 a8a6 h5a5 h7h5 h2h4 a6h6 a5c7 f7f6 c7d7 e8f7 d7b7 d8d3 b7b8 d3h7 b8c8 f7g6 c8e6"));
      Assert.Equal("-1 Ничья", Play("a2a3"));
   }
   [Fact] public void ComputerMove()
   {
      g.SetLevel(10);
      Play("f2f3 e7e5 g2g4");
      Assert.Equal("d8-h4", Comp(false));
      g.NewGame(518);
      Play("d2d4 e7e5");
      Assert.Equal("d4-e5", Comp(false));
      g.NewGame(518);
      Play("e2e4 d7d5 a2a3");
      Assert.Equal("d5-e4", Comp(false));
   }
   [Fact] public void Force()
   {
      g.SetLevel(30);
      for(int i=0;i<20;i++)
      {
         g.StartCompMove(false, out msg);
         Thread.Sleep(20);
         g.Force();
         // After Force, EndCompMove is expected to report false and the human keeps the turn.
         Assert.False(g.EndCompMove(out msg));
      }
      Assert.Equal("0 e2-e4", Play("e2e4"));
   }
   [Fact] public void Undo()
   {
      g.SetLevel(4);
      Play("e2e4");
      Comp(false);
      g.UndoMove();
      Assert.False(g.UndoMove());
      Assert.Equal(-1, g.LastCoord2());
      Play("e2e4");
      Comp(true);
      g.UndoMove();
      Assert.Equal(52, g.LastCoord2());
   }
   [Fact] public void SaveAndLoad()
   {
      Play("e2e4");
      g.SaveGame("game.xml");
      g.NewGame(518);
      g.LoadGame("game.xml");
      Assert.Equal("36 0 e7-e5", g.LastCoord1()+" "+Play("e7e5"));
      // Replacing every int 5 with 6 in the file must make the load leave the current game, last
      // target 28, unchanged.
      File.WriteAllText("game.xml", File.ReadAllText("game.xml").Replace("<int>5</int>", "<int>6</int>"));
      g.LoadGame("game.xml");
      Assert.Equal("RNBQKBNR 28", Rank(7)+" "+g.LastCoord1());
   }
}
