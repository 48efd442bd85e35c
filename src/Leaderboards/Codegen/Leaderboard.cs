namespace AppServer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base for typed views over a string-keyed JSON object. The properties read and write the
    /// dictionary directly, so keys without a property are kept alongside them.
    /// </summary>
    public abstract class JsonObjectDict : Dictionary<string, object>
    {
        public JsonObjectDict(int initialCapacity) : base(initialCapacity)
        {
        }

        /// <summary>
        /// A missing key reads as 0. A stored null also gives 0 through Convert.ToInt32, and a
        /// non-numeric string throws FormatException.
        /// </summary>
        protected int GetInt(string key)
        {
            int value = 0;
            if (this.TryGetValue(key, out object obj))
            {
                value = Convert.ToInt32(obj);
            }
            return value;
        }

        /// <summary>
        /// A missing key reads as an empty string rather than null.
        /// </summary>
        protected string GetString(string key)
        {
            string value = string.Empty;
            if (this.TryGetValue(key, out object obj))
            {
                value = Convert.ToString(obj);
            }
            return value;
        }
    }


    public sealed class Monster : JsonObjectDict
    {
        /// <summary>
        /// The capacity matches the four keys the properties use.
        /// </summary>
        public Monster() : base(4) { }

        /// <summary>
        /// ID of the monster as referred to in game.dat.
        /// </summary>
        public string id { get { return this.GetString("id"); } set { this["id"] = value; } }

        /// <summary>
        /// The slot that the monster is in. (0-based index)
        /// </summary>
        public int loc { get { return this.GetInt("loc"); } set { this["loc"] = value; } }

        /// <summary>
        /// The rarity of the monster.
        /// </summary>
        public int rm { get { return this.GetInt("rm"); } set { this["rm"] = value; } }

        /// <summary>
        /// The level of the monster.
        /// </summary>
        public int lvl { get { return this.GetInt("lvl"); } set { this["lvl"] = value; } }
    }


    public sealed class Relic : JsonObjectDict
    {
        /// <summary>
        /// The capacity matches the two keys the properties use.
        /// </summary>
        public Relic() : base(2) { }

        /// <summary>
        /// ID of the relic as referred to in game.dat.
        /// </summary>
        public string id { get { return this.GetString("id"); } set { this["id"] = value; } }

        /// <summary>
        /// The level of the relic.
        /// </summary>
        public int lvl { get { return this.GetInt("lvl"); } set { this["lvl"] = value; } }
    }


    public sealed class Trap : JsonObjectDict
    {
        public Trap() : base(4) { }

        /// <summary>
        /// ID of the trap as referred to in game.dat.
        /// </summary>
        public string id { get { return this.GetString("id"); } set { this["id"] = value; } }

        /// <summary>
        /// The slot that the trap is in. (0-based index)
        /// </summary>
        public int loc { get { return this.GetInt("loc"); } set { this["loc"] = value; } }

        /// <summary>
        /// The rarity of the trap.
        /// </summary>
        public int rm { get { return this.GetInt("rm"); } set { this["rm"] = value; } }

        /// <summary>
        /// The level of the trap.
        /// </summary>
        public int lvl { get { return this.GetInt("lvl"); } set { this["lvl"] = value; } }
    }
}
