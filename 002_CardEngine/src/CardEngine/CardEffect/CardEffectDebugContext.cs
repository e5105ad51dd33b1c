/*
 * Records timestamped debug entries about card effects and draws them with Unity's immediate-mode
 * GUI as a timeline. Each context keeps its own list of entries plus child contexts created by
 * GetSubContext. DebugDrawGui lays out this context and each child side by side, one column per
 * context, each headed by its card user. Entries from all columns are merged by wall-clock time,
 * so rows read top to bottom in logging order, and each row is indented by how many effects are
 * still open in its column. Clear drops this context's entries and forgets its children.
 */
using System;
using System.Collections.Generic;
using EVROLIN;
using UnityEngine;

namespace CardEngine.CardEffect
{
    public class CardEffectDebugContext
    {
        public void LogEffectConditionFailed(CardEffectBase cardEffect, string message)
        {
            // Each log method stamps the entry with Time.frameCount and the time of day in
            // seconds. The drawing code orders rows by that time and uses the frame to pair Begin
            // with End.
            var debugEntry = new DebugEntry()
            {
                message =message,
                cardEffect =cardEffect,
                frameCount =Time.frameCount,
                time =(float)DateTime.Now.TimeOfDay.TotalSeconds,
                type =DebugEntryType.ConditionFailed
            };
            debugEntries.Add(debugEntry);
        }
        
        public void LogMessage(string message, CardEffectBase cardEffect =null)
        {
            var debugEntry = new DebugEntry()
            {
                message =message,
                cardEffect =cardEffect,
                frameCount =Time.frameCount,
                time =(float)DateTime.Now.TimeOfDay.TotalSeconds,
                type =DebugEntryType.Message
            };
            debugEntries.Add(debugEntry);
        }

        public void LogEffectBegin(CardEffectBase cardEffect)
        {
            var debugEntry = new DebugEntry()
            {
                message ="Begin Effect",
                cardEffect =cardEffect,
                frameCount =Time.frameCount,
                time =(float)DateTime.Now.TimeOfDay.TotalSeconds,
                type =DebugEntryType.EffectBegin
            };
            debugEntries.Add(debugEntry);
        }

        public void LogEffectEnd(CardEffectBase cardEffect)
        {
            var debugEntry = new DebugEntry()
            {
                message ="End Effect",
                cardEffect =cardEffect,
                frameCount =Time.frameCount,
                time =(float)DateTime.Now.TimeOfDay.TotalSeconds,
                type =DebugEntryType.EffectEnd
            };
            debugEntries.Add(debugEntry);
        }

        public void DebugDrawGui()
        {
            // Column 0 is this context and columns 1..n are the sub-contexts, matching GetContext.
            // entriesIndex holds each column's next unread entry and indentIndex its current
            // nesting depth.
            var allContext = subContexts.Count + 1;
            var entriesIndex = new int[allContext];
            var indentIndex = new int[allContext];
            var packingSpace = 15;
            var timeWidth = 60;
            var contextWidth = 250;
            
            GUILayout.BeginVertical("box");
            
            GUILayout.BeginVertical("box");
            GUILayout.BeginHorizontal();
            GUILayout.Space(timeWidth);
            for (int iContext = 0; iContext < allContext; iContext++)
            {
                // Columns whose context has no card user are titled with a dash.
                var title = GetContext(iContext).cardUser !=null ?GetContext(iContext).cardUser.ToString() :"-";
                GUILayout.Label($"<align=\"center\">- {title} -", GUILayout.Width(contextWidth));
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            
            // Each pass draws one row, which is either a single entry or a Begin/End pair folded
            // together, until every column's cursor reaches the end of its list.
            while (HasAnyEntries())
            {
                var (contextIndex, entryIndex) = GetEarliestEntry();
                var entry = GetContext(contextIndex).debugEntries[entryIndex];

                if(entry.type ==DebugEntryType.EffectEnd)
                {
                    // The depth drops before drawing so an End row lines up with its Begin row.
                    // For example, a Begin drawn at depth 0 raises the depth to 1, and its End
                    // returns it to 0 before being drawn.
                    indentIndex[contextIndex]--;
                }

                var message = "";
                var isBeginEndCombined = false;
                // GetEarliestEntry has already moved the cursor past the Begin, so this increment
                // skips the matching End that is folded into this row.
                if (entry.type ==DebugEntryType.EffectBegin & IsEntryCombined(contextIndex, entryIndex) == true)
                {
                    message = "Begin/End Effect";
                    entriesIndex[contextIndex]++;
                    isBeginEndCombined = true;
                }
                else
                {
                    message = entry.message;
                }
                
                var messageWithContext = entry.cardEffect !=null ?$"[{entry.cardEffect.GetType().Name}] {message}" :message;
                
                GUILayout.BeginHorizontal();
                GUILayout.Label($"{TimeSpan.FromSeconds(entry.time):hh\\:mm\\:ss}", GUILayout.Width(timeWidth));
                // Columns are 250 pixels wide, so text in column 2 starts after 500 pixels plus 15
                // pixels per open effect, all after the 60-pixel time column.
                GUILayout.Space(contextWidth * contextIndex);
                GUILayout.Space(packingSpace * indentIndex[contextIndex]);
                GUILayout.Label(messageWithContext);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();

                // A folded Begin/End leaves the depth unchanged, since that effect is already
                // closed.
                if (entry.type ==DebugEntryType.EffectBegin & !isBeginEndCombined)
                {
                    indentIndex[contextIndex]++;
                }
            }
            GUILayout.EndVertical();

            int GetTotalContextCount()
            {
                return subContexts.Count + 1;
            }

            CardEffectDebugContext GetContext(int index)
            {
                if (index == 0)
                {
                    return this;
                }
                return subContexts[index-1];
            }

            // A Begin folds into one row only if the next entry in its column is the End of the
            // same effect from the same frame. Another column's next unread entry must also not
            // come from that frame; otherwise both rows are drawn, so other columns' entries can
            // appear between them.
            bool IsEntryCombined(int iContext, int iEntry)
            {
                if (iEntry >= GetContext(iContext).debugEntries.Count-1)
                {
                    return false;
                }
                
                var beginEntry = GetContext(iContext).debugEntries[iEntry];
                var endEntry = GetContext(iContext).debugEntries[iEntry+1];
                if (beginEntry.type !=DebugEntryType.EffectBegin | endEntry.type !=DebugEntryType.EffectEnd)
                {
                    return false;
                }
                
                if (beginEntry.cardEffect !=endEntry.cardEffect)
                {
                    return false;
                }
                
                if (beginEntry.frameCount !=endEntry.frameCount)
                {
                    return false;
                }

                for (int iCompareContext = 0; iCompareContext < GetTotalContextCount(); iCompareContext++)
                {
                    if (iCompareContext == iContext)
                    {
                        continue;
                    }

                    // Columns that are fully drawn have nothing left to interleave and are
                    // skipped.
                    if (entriesIndex[iCompareContext] >= GetContext(iCompareContext).debugEntries.Count)
                    {
                        continue;
                    }
                    
                    if (GetContext(iCompareContext).debugEntries[entriesIndex[iCompareContext]].frameCount == beginEntry.frameCount)
                    {
                        return false;
                    }
                }
                
                return true;
            }

            bool HasAnyEntries()
            {
                for (int iContext = 0; iContext < GetTotalContextCount(); iContext++)
                {
                    if (entriesIndex[iContext] < GetContext(iContext).debugEntries.Count)
                    {
                        return true;
                    }
                }
                return false;
            }

            (int contextIndex, int entryIndex) GetEarliestEntry()
            {
                // Picks the column whose next unread entry has the smallest time, and a tie goes
                // to the lower column index because only a strictly smaller time replaces the
                // pick. The chosen cursor advances here, and the index just consumed is returned.
                int earliestEntryContext = -1;
                float earliestEntryTime = float.MaxValue;
                for (int iContext = 0; iContext < GetTotalContextCount(); iContext++)
                {
                    if (entriesIndex[iContext] < GetContext(iContext).debugEntries.Count)
                    {
                        var debugEntry = GetContext(iContext).debugEntries[entriesIndex[iContext]];
                        if(debugEntry.time <earliestEntryTime)
                        {
                            earliestEntryTime =debugEntry.time;
                            earliestEntryContext =iContext;
                        }
                    }
                }

                if (earliestEntryContext >= 0)
                {
                    entriesIndex[earliestEntryContext]++;
                    return (earliestEntryContext, entriesIndex[earliestEntryContext] - 1);
                }
                
                // Reached only when every cursor is at the end, which the HasAnyEntries loop
                // condition rules out for the draw loop.
                return (-1, -1);
            }
        }

        public void Clear()
        {
            // Children are only removed from this list. Their own entries stay as they are, but
            // they no longer appear in DebugDrawGui.
            debugEntries.Clear();
            subContexts.Clear();
        }

        public CardEffectDebugContext GetSubContext()
        {
            // Each call adds another column to DebugDrawGui, even when the same user is set again.
            var subContext = new CardEffectDebugContext();
            subContexts.Add(subContext);
            return subContext;
        }

        public void SetCardUser(ICharacter cardUser)
        {
            this.cardUser =cardUser;
        }
        
        private class DebugEntry
        {
            public string message;
            public CardEffectBase cardEffect;
            /// <summary>
            /// Seconds since local midnight, stored as a float; the drawing code formats it as
            /// hours, minutes and seconds.
            /// </summary>
            public float time;
            public int frameCount;
            public DebugEntryType type;
        }

        private enum DebugEntryType
        {
            EffectBegin,
            EffectEnd,
            ConditionFailed,
            Message
        }

        private readonly List<DebugEntry> debugEntries = new List<DebugEntry>();
        private readonly List<CardEffectDebugContext> subContexts = new List<CardEffectDebugContext>();
        
        private ICharacter cardUser;
    }
}
