/*
 * Manages one game around a current Position, keeping a single previous position as the undo
 * point. Human moves are validated by Position.BuildPos and replace the position immediately.
 * Computer moves run on a below-normal-priority thread started by StartCompMove, which stores its
 * result in next. The caller then polls EndCompMove until that thread has finished, and only then
 * is next copied into pos. While the thread object exists, GameOver reports the game as busy and
 * refuses new moves, and Force aborts the search. Games are saved and loaded as an XML-serialized
 * Position.
 */
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;

public class Game
{
   private Position pos, next, prev;
   private int move;
   private bool CanUndo = false;
   private Thread piThread;

   public int LastCoord1() { if(pos.lastMove!=0) return (pos.lastMove/64); else return -1; }
   public int LastCoord2() { if(pos.lastMove!=0) return (pos.lastMove%64); else return -1; }

   public void SetLevel(int level) { Position.SetMaxPos(1<<level); }
   /// <summary>
   /// Returns 6 when pos is null, which is the case before any game is set up or after loading a
   /// null position.
   /// </summary>
   public int Board(int i) { if(pos==null) return 6; return pos.IntBoard(i); }

   public int HumanMove(int move, out string msg)
   {
      if(GameOver(out msg)) return -1;
      if(move>0)
      {
         int coord2 = move%64;
         int coord1 = move/64;
         // The piece code at coord2 is checked. With code 5 from square 58 or 62, or code 12 from
         // square 2 or 6, a target in range becomes special move -2 or -1. For example, 3773
         // decodes as 58 to 61 and becomes -2.
         switch(pos.IntBoard(coord2))
         {
            case 5:
               switch(coord1)
               {
                  case 58: if(coord2>=60 && coord2<=62) move = -2; break;
                  case 62: if(coord2>=57 && coord2<=60) move = -1; break;
               }
               break;
            case 12:
               switch(coord1)
               {
                  case 2: if(coord2>=4 && coord2<=6) move = -2; break;
                  case 6: if(coord2>=1 && coord2<=4) move = -1; break;
               }
               break;
         }
      }
      msg = Position.MoveToStr(move);
      Position n = pos.BuildPos(move);
      if(n==null)
      {
         msg = "Некорректно "+msg;
         return -1;
      }
      // Only one undo step is kept, so each move overwrites the earlier one.
      prev = pos;
      pos = n;
      return pos.Result();
   }

   void Cogitate()
   {
       next = pos.CompMove(out move);
   }

   public bool StartCompMove(bool canundo, out string msg)
   {
      if(GameOver(out msg)) return false;
      // CanUndo is read later by EndCompMove to decide whether prev is updated.
      CanUndo = canundo;
      piThread = new Thread(new ThreadStart(Cogitate));
      piThread.Priority = System.Threading.ThreadPriority.BelowNormal;
      piThread.Start();
      return true;
   }
   public bool EndCompMove(out string msg)
   {
      msg = "";
      // Returns false while the worker is still running, so callers repeat the call. If next is
      // null, pos stays unchanged but the move text is still returned.
      if(piThread==null || piThread.IsAlive) return false;
      piThread = null;
      if(next!=null)
      {
         if(CanUndo) prev = pos;
         pos = next;
      }
      msg = Position.MoveToStr(move);
      return true;
   }
   public void Force()
   {
      if(piThread!=null)
      {
         piThread.Abort();
         piThread = null;
      }
   }

   private bool GameOver(out string msg)
   {
      if(pos==null)
      {
         msg = "";
         return true;
      }
      if(piThread!=null)
      {
          msg = "Прагматик думает";
          return true;
      }
      switch(pos.Result())
      {
         case 1:
            if(pos.WhiteMove()) msg = "Мат белым";
            else msg = "Мат черным";
            return true;
         case 2:
            msg = "Ничья";
            return true;
      }
      msg = "";
      return false;
   }

   public Game()
   {
   }

   public void NewGame(int game)
   {
      Force();
      prev = pos;
      pos = new Position(game);
   }
   public bool UndoMove() 
   {
      if(prev==null) return false;
      Force();
      pos = prev;
      prev = null;
      return true;
   }

   public void LoadGame( string filename )
   {
      using(FileStream fs = new FileStream(filename,FileMode.Open,FileAccess.Read))
      {
         XmlSerializer s = new XmlSerializer(typeof(Position));
         XmlReaderSettings settings = new XmlReaderSettings();
         settings.DtdProcessing = DtdProcessing.Prohibit;
         settings.XmlResolver = null;
         Position p;
         using(XmlReader reader = XmlReader.Create(fs, settings))
         {
            p = (Position)s.Deserialize(reader);
         }
         // The current game is replaced only if the result is null or passes PreEval; otherwise
         // the file's position is ignored.
         if(p==null || p.PreEval())
         {
            Force();
            prev = pos;
            pos = p;
         }
      }
   }
   public void SaveGame( string filename )
   {
      using(FileStream fs = new FileStream(filename,FileMode.Create,FileAccess.Write))
      {
         XmlSerializer s = new XmlSerializer(typeof(Position));
         s.Serialize(fs,pos);
      }
   }
}
