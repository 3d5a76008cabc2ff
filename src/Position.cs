/*
 * Holds a chess position, builds Chess960 starts and searches for the computer's move. Board codes
 * are 0–5 for white pawn, knight, bishop, rook, queen and king, 6 for empty and 7–12 for black;
 * index 0 is a8 and 56 is a1. Moves are from+64*to, with -1 and -2 for short and long castling.
 * Moves lists pseudo-legal moves, Make copies the position and returns null if the mover's king is
 * left attacked, and Search runs alpha-beta under CompMove's deepening, sharing a static table,
 * node counter and generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Position
{
   public int[] board = new int[64];
   public bool white = true;
   // Castling rooks: white short, long, black short, long; -1 once the right is lost.
   public int[] castle = new int[4];
   public int ep = -1, lastMove;

   /// <summary>
   /// Directions 0–3 are diagonals, 4–7 straight steps and 8–15 knight jumps.
   /// </summary>
   static int[] dx = {1,1,-1,-1,1,-1,0,0,1,2,2,1,-1,-2,-2,-1}, dy = {1,-1,1,-1,0,0,1,-1,2,1,-1,-2,-2,-1,1,2};
   static int[] val = {100,300,300,500,900,0,0};
   static HashTable[] table = new HashTable[1<<18];
   static int maxPos, nodes;
   static sbyte generation;
   static bool whiteComputer;

   public Position() { }
   // Chess960 start position number game; Put fills rank 1's free (0) squares.
   public Position(int game)
   {
      // game is read in mixed radix 4, 4, 6, 10 for bishops, queen and knights, and the last three
      // free squares get rook, king, rook. For 518: bishops f1 and c1, queen d1, knights g1 and
      // b1, giving the standard setup.
      board[57+game%4*2] = 2; game /= 4;
      board[56+game%4*2] = 2; game /= 4;
      Put(game%6, 4); game /= 6;
      string kn = "01020304121314232434";
      Put(kn[game*2+1]-'0', 1); Put(kn[game*2]-'0', 1);
      castle[1] = Put(0, 3); Put(0, 5); castle[0] = Put(0, 3);
      castle[2] = castle[0]-56; castle[3] = castle[1]-56;
      for(int i=0;i<56;i++) board[i] = i<8 ? board[56+i]+7 : i<16 ? 7 : i<48 ? 6 : 0;
   }
   /// <summary>
   /// Index of the n-th still-empty square of rank 1, counting from a1.
   /// </summary>
   int Put(int n, int p) { for(int i=56;;i++) if(board[i]==0 && n--==0) { board[i] = p; return i; } }

   public static void SetMaxPos(int max) { maxPos = max; }
   public int IntBoard(int i) { return board[i]; }
   public bool WhiteMove() { return white; }
   public bool PreEval() { return board.Contains(5) && board.Contains(12) && !InCheck(!white); }
   bool InCheck(bool w) { return Attacked(Array.IndexOf(board, w ? 5 : 12), !w); }

   public static string MoveToStr(int move) { return move==-1 ? "O-O" : move==-2 ? "O-O-O" : Sq(move%64)+"-"+Sq(move/64); }
   static string Sq(int s) { return ""+(char)('a'+s%8)+(8-s/8); }

   static int To(int s, int d, int k) { int x = s%8+dx[d]*k, y = s/8+dy[d]*k; return x<0 || x>7 || y<0 || y>7 ? -1 : y*8+x; }
   bool Attacked(int s, bool w)
   {
      for(int d=0;d<16;d++)
         for(int k=1, q;(q=To(s, d, k))>=0;k++)
         {
            int p = board[q], t = p%7;
            // A hit is a knight on a jump, a queen, a bishop on a diagonal, a rook on a line, or
            // next to s a king or a pawn on the side it attacks from.
            if(p!=6 && w==(p<6) && (d>7 ? t==1 : t==4 || t==(d<4 ? 2 : 3) || k==1 && (t==5 || t==0 && d<4 && dy[d]==(w ? 1 : -1)))) return true;
            if(p!=6 || d>7) break;
         }
      return false;
   }

   List<Move> Moves()
   {
      List<Move> l = new List<Move>();
      for(int s=0;s<64;s++)
      {
         int p = board[s], t = p%7;
         if(p==6 || (p<6)!=white) continue;
         if(t==0)
         {
            int f = white ? -8 : 8;
            // The second push is tried only from the starting row, 6 for white or 1 for black.
            for(int k=1;k<3 && board[s+k*f]==6;k++)
            {
               Add(l, s, s+k*f);
               if(s/8!=(white ? 6 : 1)) break;
            }
            for(int d=white ? 1 : 0, q;d<4;d+=2)
               if((q=To(s, d, 1))>=0 && (q==ep || board[q]!=6 && (board[q]<6)!=white)) Add(l, s, q);
         }
         else for(int d=t==1 ? 8 : t==3 ? 4 : 0;d<(t==1 ? 16 : t==2 ? 4 : 8);d++)
            for(int k=1, q;(q=To(s, d, k))>=0;k++)
            {
               if(board[q]!=6 && (board[q]<6)==white) break;
               Add(l, s, q);
               if(board[q]!=6 || t==1 || t==5) break;
            }
      }
      // Castling is listed as (1,1) short or (2,2) long while the right remains; Make checks the
      // rest.
      for(int c=1;c<3;c++) if(castle[(white ? -1 : 1)+c]>=0) Add(l, c, c);
      return l;
   }
   void Add(List<Move> l, int f, int t)
   {
      // Rating is captured value minus mover code: pawn takes queen gives 900, queen takes pawn
      // 96.
      l.Add(new Move { Coord1 = (sbyte)f, Coord2 = (sbyte)t, Rating = (short)(f==t ? 0 : val[board[t]%7]-board[f]%7) });
   }

   public Position BuildPos(int move)
   {
      foreach(Move m in Moves()) if(m.ToInt()==move) return Make(move);
      return null;
   }
   Position Make(int move)
   {
      Position n = (Position)MemberwiseClone();
      n.board = (int[])board.Clone();
      n.castle = (int[])castle.Clone();
      n.white = !white;
      n.ep = -1;
      int w = white ? 0 : 2;
      if(move<0)
      {
         int k = Array.IndexOf(board, white ? 5 : 12), r = castle[w-move-1], rank = 56-28*w;
         int kt = rank+(move==-1 ? 6 : 2), rt = kt+(move==-1 ? -1 : 1);
         // (s-a)*(s-b)<=0 means s lies between a and b; squares the king or rook cross must be
         // empty apart from those two, and none the king crosses may be attacked.
         for(int s=rank;s<rank+8;s++)
            if(((s-k)*(s-kt)<=0 || (s-r)*(s-rt)<=0) && board[s]!=6 && s!=k && s!=r || (s-k)*(s-kt)<=0 && Attacked(s, !white)) return null;
         // Both origins are cleared first because in Chess960 a target can be the other piece's
         // origin.
         n.board[k] = n.board[r] = 6;
         n.board[kt] = board[k];
         n.board[rt] = board[r];
         n.lastMove = kt*64+k;
         n.castle[w] = n.castle[w+1] = -1;
      }
      else
      {
         int from = move%64, to = move/64, p = board[from];
         n.board[from] = 6;
         // Promotion always gives a queen: 0 becomes 4, 7 becomes 11.
         n.board[to] = p%7==0 && (to<8 || to>55) ? p+4 : p;
         if(p%7==0 && to==ep) n.board[to+(white ? 8 : -8)] = 6;
         if(p%7==0 && Math.Abs(to-from)==16) n.ep = (from+to)/2;
         n.lastMove = move;
         // A right is lost when its rook square is left or captured on, or when that side's king
         // moves.
         for(int i=0;i<4;i++) if(castle[i]==from || castle[i]==to || p%7==5 && i/2==w/2) n.castle[i] = -1;
      }
      return n.InCheck(white) ? null : n;
   }

   public int Result()
   {
      // 0 while any legal move exists, then 1 for mate or 2 for stalemate.
      foreach(Move m in Moves()) if(Make(m.ToInt())!=null) return 0;
      return InCheck(white) ? 1 : 2;
   }

   public Position CompMove(out int move)
   {
      whiteComputer = white;
      generation++;
      nodes = 0;
      int depth = 0;
      // At least depth 1 runs, and an iteration finishes even past the node budget.
      do Search(++depth, -32000, 32000); while(nodes<maxPos);
      move = table[Hash()&(table.Length-1)].BestMove;
      return Make(move);
   }
   long Hash()
   {
      long h = white ? ep : ~ep;
      foreach(int c in board.Concat(castle)) h = (h^c)*1099511628211;
      return h;
   }
   int Eval()
   {
      int s = 0;
      foreach(int p in board) s += p<6 ? val[p] : -val[p%7];
      return white ? s : -s;
   }
   int Search(int depth, int alpha, int beta)
   {
      nodes++;
      long h = Hash(), i = h&(table.Length-1);
      HashTable e = table[i];
      bool hit = e.CheckSum==h && e.WhiteComputer==whiteComputer;
      if(hit && e.Level>=depth)
      {
         if(e.Lower>=beta || e.Lower==e.Upper) return e.Lower;
         if(e.Upper<=alpha) return e.Upper;
      }
      if(depth==0) return Eval();
      int a0 = alpha, best = -32000;
      short bm = 0;
      List<Move> l = Moves();
      // The stored best move gets 10000, above any capture rating, before sorting.
      foreach(Move m in l) if(hit && m.ToInt()==e.BestMove) m.Rating = 10000;
      l.Sort();
      for(int k=l.Count-1;k>=0;k--)
      {
         Position n = Make(l[k].ToInt());
         if(n==null) continue;
         int s = -n.Search(depth-1, -beta, -alpha);
         if(s>best)
         {
            best = s;
            bm = (short)l[k].ToInt();
            if(s>alpha) alpha = s;
            if(s>=beta) break;
         }
      }
      // No legal move: mate or stalemate; a nearer mate scores higher.
      if(best==-32000) best = InCheck(white) ? -30000-depth : 0;
      if(e.Generation!=generation || depth>=e.Level)
         table[i] = new HashTable { CheckSum = h, WhiteComputer = whiteComputer, BestMove = bm, Level = (sbyte)depth, Generation = generation,
            Lower = (short)(best>a0 ? best : -32000), Upper = (short)(best<beta ? best : 32000) };
      return best;
   }
}
