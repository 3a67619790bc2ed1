/*
 * Runs the per-tick rules for objects on the planet board. updateLogic advances trees, toxics and
 * farms through their own update methods, collects objects to remove and add during the loop, and
 * applies both lists after it; it then pairs toxics that are ready and close enough so that they
 * spawn a new one. updateMovementLogic steers each toxic over the boolean fields grid: it damps
 * the current movement while the next cell exists and rolls for a new direction when movement has
 * stopped or has decayed enough. The objects list, fields grid and planet are the caller's own
 * instances, so the caller sees every insertion and removal. Every event inserted at the front of
 * GameplayScreen.eventList pushes out the entry at index 5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
 
namespace SaveUs
{
    class Logic
    {
       /// <summary>
       /// This is the same list instance the caller passed in, so removals and additions here
       /// change the caller's scene.
       /// </summary>
       private List<SceneObject> objects;
       /// <summary>
       /// Grid indexed [x, y], where a true cell is one a toxic may keep moving into. The movement
       /// logic reads it at the position truncated to integers.
       /// </summary>
       private bool[,] fields;
       /// <summary>
       /// Rebuilt on each updateLogic pass. It holds indexes into objects found during the loop,
       /// because removing from objects while a foreach walks it would throw.
       /// </summary>
       private List<int> objectsToDelete;
       /// <summary>
       /// Also rebuilt on each pass. Trees and farms planted by toxics wait here until the loop
       /// over objects has finished.
       /// </summary>
       private List<SceneObject> objectsToAdd;
       private Planet planet;
       Game game;
       ContentManager content;

       /// <summary>
       /// Divisor applied to a toxic's current movement component on each tick that the way ahead
       /// exists. For example, 1 becomes about 0.995 after one tick and about 0.61 after 100 ticks,
       /// which raises the chance of a turn in updateMovementLogic.
       /// </summary>
       private float probability = 1.005f;

       /// <summary>
       /// The ref keywords only give access to the caller's variables during this call. The fields
       /// keep copies of the references, so a later reassignment of the caller's variables is not
       /// seen here, while changes to the objects themselves are.
       /// </summary>
       public Logic(ref List<SceneObject> objects, ref bool[,] fields, ref Planet pl, Game game, ContentManager content)
        {
            this.objects = objects;
            this.fields = fields;
            this.planet = pl;
            this.game = game;
            this.content = content;
        }

       //logika objektov na hracom poli
       public void updateLogic()
       {
           // With no objects the per-object pass is skipped, but the pairing of toxics below still
           // runs.
           if (this.objects.Count > 0)
           {
               objectsToDelete = new List<int>();
               objectsToAdd = new List<SceneObject>();

               foreach (SceneObject so in this.objects)
               {
                   // Dispatch is by the full runtime type name of the model, so any other type,
                   // including a subclass, matches no case and is left untouched.
                   switch (so.model.GetType().ToString())
                   {
                       //logika pre stromy
                       case "SaveUs.TreeModel":
                           TreeModel treeModel = (TreeModel)so.model;
                           if (treeModel.updateModel() == true)
                           {
                               // The index is recorded now and applied after the loop. IndexOf
                               // returns the first matching position.
                               objectsToDelete.Add(objects.IndexOf(so));
                               // The newest event goes to the front and the one pushed to index 5
                               // is dropped, so the list keeps its length. This requires eventList
                               // to hold at least five entries before the insert.
                               GameplayScreen.eventList.Insert(0 , "Tree destroyed");
                               GameplayScreen.eventList.RemoveAt(5);
                           }
                           break;

                       //losika pre toxico
                       case "SaveUs.ToxicModel":
                           // updateModel returning true marks the toxic as dead. Planting below is
                           // still tried on that same tick.
                           ToxicModel toxicModel = (ToxicModel)so.model;
                           if (toxicModel.updateModel() == true)
                           {
                               //toxic zomrie
                               objectsToDelete.Add(objects.IndexOf(so));
                               // A dead toxic also leaves planet.toxici, so the pairing step below
                               // no longer sees it.
                               planet.toxici.Remove(toxicModel);
                               GameplayScreen.eventList.Insert(0, "TOXIC DIED!");
                               GameplayScreen.eventList.RemoveAt(5);
                           }
                           //posadenie stromu
                           SceneObject so_tree = toxicModel.plantTree();
                           // A null result means nothing was planted on this tick. The new object
                           // joins objects only after the loop.
                           if (so_tree != null)
                           {
                               objectsToAdd.Add(so_tree);
                           }
                           //posadeneie fermy
                           SceneObject so_farm = toxicModel.plantFarm();
                           if (so_farm != null)
                           {
                               objectsToAdd.Add(so_farm);
                           }
                           break;

                       //logika fariem
                       case "SaveUs.FieldModel":
                           FieldModel fieldModel = (FieldModel)so.model;
                           // updateField returning true means the farm is used up, and it is
                           // removed the same way as a tree.
                           if (fieldModel.updateField() == true)
                           {
                               objectsToDelete.Add(objects.IndexOf(so));
                               GameplayScreen.eventList.Insert(0, "Farm drained up");
                               GameplayScreen.eventList.RemoveAt(5);
                           }
                           break;
                   }
               }

               if (objectsToDelete.Count > 0)
               {//zmazanie objektov, ktore nemaju byt
                   // Indexes were gathered in foreach order, which is ascending, so reversing them
                   // removes from the highest index down. Removing a lower index first would shift
                   // the later entries and delete the wrong objects.
                   objectsToDelete.Reverse();
                   foreach (int soIndex in objectsToDelete)
                   {
                       this.objects.RemoveAt(soIndex);
                   }
               }

               if (objectsToAdd.Count > 0)
               {
                   //pridanie novych objektov
                   foreach (SceneObject soAdd in objectsToAdd)
                   {
                       // New objects are appended at the end, so they are first updated on the
                       // next call.
                       this.objects.Add(soAdd);
                   }
               }

            }

           //poradenie toxicov do dvojice a vytvorenie novych
               ToxicModel[] toxici = planet.toxici.ToArray();
               // Pairing works on a snapshot array, so a toxic born inside this loop is not paired
               // until the next call. Each unordered pair i < j is checked once.
               for (int i = 0; i < toxici.Length - 1; i++)
               {
                   for (int j = i+1; j < toxici.Length; j++)
                   {
                       ToxicModel firstTox = toxici[i];
                       ToxicModel secondTox = toxici[j];
                       // A SexAvailable value of 0 on both toxics is the ready state tested here.
                       // Both parents are passed to setNoSex once they have produced a child.
                       if(firstTox.SexAvailable == 0 && secondTox.SexAvailable == 0)
                       {//ak su zoznameneni
                           Vector2 firstToxPosition = new Vector2(firstTox.X , firstTox.Y);
                           Vector2 secondToxPosition = new Vector2(secondTox.X, secondTox.Y);

                           // Distance is compared with ToxicModel.sexDistance in the same position
                           // units used to index fields. For example, toxics at (2, 3) and (4, 3)
                           // are 2 apart.
                           if(Vector2.Distance(firstToxPosition,secondToxPosition) < ToxicModel.sexDistance)
                           {//vytvorenie noveho toxica
                               // The child is placed at firstTox.X and secondTox.Y, is given 0.05
                               // as its first argument and movement (-1, 0), and is registered in
                               // both objects and planet.toxici.
                               SceneObject soToxic = new SceneObject(new ToxicModel(0.05f,firstTox.X,secondTox.Y,ref planet , new Vector2(-1,0) , game , content), "toxic");
                               this.objects.Add(soToxic);
                               planet.toxici.Add((ToxicModel)soToxic.model);
                               firstTox.setNoSex();
                               secondTox.setNoSex();
                               GameplayScreen.eventList.Insert(0, "New toxic borned");
                               GameplayScreen.eventList.RemoveAt(5);
                           }
                       }
                   }
               }
       }


       //update logiky zmeny pohybu
       public void updateMovementLogic()
       {
           if (this.objects.Count > 0)
           {
               foreach (SceneObject so in this.objects)
               {
                   // Only toxics are steered; models of any other type fall through the switch
                   // untouched.
                   switch (so.model.GetType().ToString())
                   {
                       //losika pre toxico
                       case "SaveUs.ToxicModel":
                           #region ToxicLogicMovement
                           ToxicModel toxicModel = (ToxicModel)so.model;
                           // Only the first non-zero component is acted on, tested in the order X
                           // > 0, X < 0, Y > 0, Y < 0, so steering handles one axis at a time.
                           if(toxicModel.movement.X > 0)
                           {//nalavo {X-,Y}
                               // The neighbour cell in the direction of travel is read at the
                               // truncated position. A toxic's X + 1 must therefore stay within
                               // the grid's first dimension.
                               if (fields[(int)toxicModel.X +1, (int)toxicModel.Y] == true)
                               {//nalavo pole existuje -> znizi sa pravdepodobnost zmeny prudu
                                   // While the way ahead exists, the component shrinks by
                                   // probability, for example from 1 to about 0.995. A missing
                                   // cell instead sets it to 0, which forces a new direction
                                   // below.
                                   toxicModel.movement.X /= probability;
                               }
                               else
                               {//nalavo pole neexistuje -> zmeni sa prud
                                   toxicModel.movement.X = 0;
                               }
                           }
                           else if(toxicModel.movement.X < 0)
                           {//napravo {X+,Y}

                               // Clamping keeps the index X - 1 at 0 or above. It moves the toxic
                               // itself, not only the lookup.
                               if(toxicModel.X < 1)
                               {
                                   toxicModel.X = 1;
                               }
                               // After the clamp, a toxic at X 0.4 reads fields[0, Y] and is left
                               // at X 1.
                               if (fields[(int)toxicModel.X -1, (int)toxicModel.Y] == true)
                               {//napravo pole existuje -> znizi sa pravdepodobnost zmeny prudu
                                   toxicModel.movement.X /= probability;
                               }
                               else
                               {//napravo pole neexistuje -> zmeni sa prud
                                   toxicModel.movement.X = 0;
                               }
                           }
                           else if (toxicModel.movement.Y > 0)
                           {//hore { X , Y-}
                               if (fields[(int)toxicModel.X, (int)toxicModel.Y + 1] == true)
                               {//hore pole existuje -> znizi sa pravdepodobnost zmeny prudu
                                   toxicModel.movement.Y /= probability;
                               }
                               else
                               {//hore pole neexistuje -> zmeni sa prud
                                   toxicModel.movement.Y = 0;
                               }

                           }
                           else if (toxicModel.movement.Y < 0)
                           {//dole { X , Y+}
                               if (toxicModel.Y < 1)
                               {
                                   toxicModel.Y = 1;
                               }
                               // Same clamp as for X: a toxic at Y 0.3 is moved to Y 1 and reads
                               // fields[X, 0].
                               if (fields[(int)toxicModel.X, (int)toxicModel.Y - 1] == true)
                               {//dole pole existuje -> znizi sa pravdepodobnost zmeny prudu
                                   toxicModel.movement.Y /= probability;
                               }
                               else
                               {//dole pole neexistuje -> zmeni sa prud
                                   toxicModel.movement.Y = 0;
                               }
                           }

                           //ak je zmena prudu
                           if (toxicModel.movement.Y == 0)
                           {
                               //do X
                               #region toxicMoveSet
                               int percentTimeX;
                               int randomX;
                               int randomXGo;
                               // The chance of a turn grows as the component decays. A movement.X
                               // of 0.5 gives 50, and since randomNumber(1, 100) returns 1 to 99,
                               // a roll of 50 or less turns, about 50 in 99.
                               percentTimeX = (int)(100f - Math.Abs(toxicModel.movement.X) * 100f);
                               randomX = randomNumber(1, 100);
                               if (randomX <= percentTimeX || toxicModel.movement.X == 0)
                               {
                                   //ak je tik stal sa prud zmeni
                                   if (toxicModel.movement.X == 0)
                                   {//ak prud == 0
                                       // A stopped toxic reuses the same roll to pick one of four
                                       // directions. The bands hold 24, 25, 25 and 25 values, for
                                       // rolls 1-24, 25-49, 50-74 and 75-99.
                                       if (randomX < 25)
                                       {//hore
                                           toxicModel.movement.X = 1;
                                       }
                                       else if (randomX < 50)
                                       {//dole
                                           toxicModel.movement.X = -1;
                                       }
                                       else if (randomX < 75)
                                       {//vlavo
                                           toxicModel.movement.Y = -1;
                                       }
                                       else
                                       {//vpravo
                                           toxicModel.movement.Y = 1;
                                       }
                                   }
                                   else
                                   {//ak prud != 0
                                       // A second roll decides the turn. Values 1 to 29 keep the
                                       // current X heading, 30 to 64 switch to Y +1, and 65 to 99
                                       // switch to Y -1.
                                       randomXGo = randomNumber(1, 100);
                                       if (randomXGo < 15)
                                       {//smer sa nemeni
                                       }
                                       else if (randomXGo < 30)
                                       {//smer sa nemeni
                                       }
                                       else if (randomXGo < 65)
                                       {//pohyb Y+
                                           toxicModel.movement.X = 0;
                                           toxicModel.movement.Y = +1;
                                       }
                                       else
                                       {//pohyb Y-
                                           toxicModel.movement.X = 0;
                                           toxicModel.movement.Y = -1;
                                       }
                                   }
                               }

#endregion
                           }
                           else if(toxicModel.movement.X == 0)
                           {
                               //do Y
                               #region toxicMoveSet
                               int percentTimeY;
                               int randomY;
                               int randomYGo;
                               // This follows the same decay rule as X, but here the roll comes
                               // from randomNumber(30, 100), which returns 30 to 99. A turn by
                               // chance therefore needs |movement.Y| to have decayed to about 0.7
                               // or less.
                               percentTimeY = (int)(100f - Math.Abs(toxicModel.movement.Y) * 100f);
                               randomY = randomNumber(30, 100);
                               if (randomY <= percentTimeY || toxicModel.movement.Y == 0)
                               {
                                   //ak je tik stal sa prud zmeni
                                   if (toxicModel.movement.Y == 0)
                                   {//ak prud == 0
                                       if (randomY < 25)
                                       {//hore
                                           toxicModel.movement.X = 1;
                                       }
                                       else if (randomY < 50)
                                       {//dole
                                           toxicModel.movement.X = -1;
                                       }
                                       else if (randomY < 75)
                                       {//vlavo
                                           toxicModel.movement.Y = -1;
                                       }
                                       else
                                       {//vpravo
                                           toxicModel.movement.Y = 1;
                                       }
                                   }
                                   else
                                   {//ak prud != 0
                                       // A second roll decides the turn. Values 1 to 29 switch to
                                       // X +1 and 30 to 59 switch to X -1. Values 60 to 71 reverse
                                       // a negative Y to +1, and 85 to 91 reverse a positive Y to
                                       // -1. Any other value keeps the current heading.
                                       randomYGo = randomNumber(1, 100);
                                       if (randomYGo < 30)
                                       {//pohyb X+
                                           toxicModel.movement.X = 1;
                                           toxicModel.movement.Y = 0;
                                       }
                                       else if (randomYGo < 60)
                                       {//pohyb Y-
                                           toxicModel.movement.X = -1;
                                           toxicModel.movement.Y = 0;
                                       }
                                       else if (randomYGo < 85)
                                       {
                                           if (randomYGo < 72 && toxicModel.movement.Y < 0)
                                           {//pohyb X+  - dole
                                               toxicModel.movement.X = 0;
                                               toxicModel.movement.Y = 1;
                                           }
                                       }
                                       else
                                       {
                                           if (randomYGo < 92 && toxicModel.movement.Y > 0)
                                           {//pohyb X-  - hore
                                               toxicModel.movement.X = 0;
                                               toxicModel.movement.Y = -1;
                                           }
                                       }
                                   }
                               }

#endregion
                           }
                           // updateMovement runs for every toxic after steering, whether or not
                           // its direction changed.
                           toxicModel.updateMovement();
                           #endregion

                           break;
                   }
               }
           }
       }

       /// <summary>
       /// Draws from the shared GameplayScreen.rand, whose max bound is exclusive as in
       /// Random.Next, so randomNumber(1, 100) yields 1 to 99.
       /// </summary>
       private int randomNumber(int min, int max)
       {
           return GameplayScreen.rand.Next(min, max);
       }
    }
}
