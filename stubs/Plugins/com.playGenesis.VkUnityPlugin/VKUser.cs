// Stand-in for the VK SDK for Unity (com.playGenesis.VkUnityPlugin.VKUser): a user read from a parsed JSON object.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace com.playGenesis.VkUnityPlugin
{
    public sealed class VKUser
    {
        public long id;
        public string first_name;
        public string last_name;
        public string photo_200;

        public static VKUser Deserialize(object user)
        {
            var fields = user as IDictionary<string, object>;
            if (fields == null) throw new ArgumentException("A VK user must be a JSON object.", "user");

            object value;
            return new VKUser
            {
                id = fields.TryGetValue("id", out value) && value != null ? Convert.ToInt64(value, CultureInfo.InvariantCulture) : 0,
                first_name = fields.TryGetValue("first_name", out value) ? value as string : null,
                last_name = fields.TryGetValue("last_name", out value) ? value as string : null,
                photo_200 = fields.TryGetValue("photo_200", out value) ? value as string : null
            };
        }
    }
}
