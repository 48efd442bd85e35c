using System;
using System.Collections.Generic;

namespace AppServer
{
    // A player's dungeon as sent with /2/user/update and handed back to opponents: room levels per location,
    // the defended location, player level, assigned monsters and traps, relics and power levels.
    public class UserState
    {
        public int[][] loc;
        public int dloc = -1;
        public int level;
        public List<Monster> mon = new List<Monster>();
        public List<Trap> tra = new List<Trap>();
        public List<Relic> rel = new List<Relic>();
        public int def_pow;
        public int dun_pow;
        public bool sub;

        public static UserState Parse(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return null;
            }
            UserState state = new UserState();
            object value;
            if (data.TryGetValue("loc", out value) && value is IList<object> locations)
            {
                state.loc = new int[locations.Count][];
                for (int i = 0; i < locations.Count; ++i)
                {
                    IList<object> rooms = locations[i] as IList<object> ?? new List<object>();
                    state.loc[i] = new int[rooms.Count];
                    for (int j = 0; j < rooms.Count; ++j)
                    {
                        state.loc[i][j] = Convert.ToInt32(rooms[j]);
                    }
                }
            }
            if (data.TryGetValue("dloc", out value) && value != null)
            {
                state.dloc = Convert.ToInt32(value);
            }
            if ((data.TryGetValue("lvl", out value) || data.TryGetValue("level", out value)) && value != null)
            {
                state.level = Convert.ToInt32(value);
            }
            if (data.TryGetValue("def_pow", out value) && value != null)
            {
                state.def_pow = Convert.ToInt32(value);
            }
            if (data.TryGetValue("dun_pow", out value) && value != null)
            {
                state.dun_pow = Convert.ToInt32(value);
            }
            if (data.TryGetValue("sub", out value) && value != null)
            {
                state.sub = Convert.ToBoolean(value);
            }
            ParseList(data, "mon", state.mon);
            ParseList(data, "tra", state.tra);
            ParseList(data, "rel", state.rel);
            return state;
        }

        private static void ParseList<T>(IDictionary<string, object> data, string key, List<T> result) where T : JsonObjectDict, new()
        {
            object value;
            if (!data.TryGetValue(key, out value) || !(value is IList<object> items))
            {
                return;
            }
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i] is IDictionary<string, object> fields)
                {
                    T item = new T();
                    foreach (KeyValuePair<string, object> field in fields)
                    {
                        item[field.Key] = field.Value;
                    }
                    result.Add(item);
                }
            }
        }
    }
}
