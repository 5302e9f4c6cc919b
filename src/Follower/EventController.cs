/*
 * Keeps a static registry of events that are built in code. Init fills a list and indexes it by id
 * in a dictionary. Callers then take a copy of the list or ask whether an id is in progress. Init
 * must run before GetAllEvents or IsEventActive return registered events.
 */
using System.Collections.Generic;

namespace Follower
{
    public static class EventController
    {
        public class EventData
        {
            public string id;
            public Progress progress;
            public SubEventData[] subEvents;
        }

        public enum Progress
        {
            NotStarted,
            InProgress,
            Completed,
        }

        public class SubEventData
        {
            public string rewardId;
            public string iapId;
            public GameController.GameMode[] eligibleGameModes;
        }

        private static Dictionary<string, EventData> eventDict = new Dictionary<string, EventData>();
        private static List<EventData> allEvents;

        public static void Init()
        {
            allEvents = new List<EventData>();
            
            allEvents.Add(new EventData()
            {
                id = "winter_2018",
                progress = Progress.InProgress,
                subEvents = new[]
                {
                    new SubEventData()
                    {
                        rewardId = "cosmetic_40",
                        iapId = "test",
                        eligibleGameModes = new GameController.GameMode[1],
                    }
                },
            });

            // The dictionary is never cleared, so a second Init call throws when Add meets an id
            // that is already stored.
            PutArrayToDictionary(allEvents, eventDict);
        }   

        private static void PutArrayToDictionary<T>(List<T> ts,Dictionary<string,T> dict) where T:EventData
        {
            for (int i = 0; i < ts.Count; i++)
            {
                dict.Add(ts[i].id,ts[i]);
            }
        }

        public static List<EventData> GetAllEvents()
        {
            // The list is copied, so callers can't change the registry's list, but the EventData
            // objects are shared with the registry.
            return new List<EventData>(allEvents);
        }
        
        public static bool IsEventActive(string id)
        {
            // An unknown id gives false rather than throwing, because ContainsKey is checked
            // before the indexer.
            return eventDict.ContainsKey(id) && eventDict[id].progress == Progress.InProgress;
        }
    }
}
