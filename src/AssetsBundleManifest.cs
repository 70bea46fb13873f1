/*
 * Keeps a table from bundle path to hash and size, and converts it to and from a JSON array of
 * objects with path, size and hash fields. ToJson builds the text by joining strings and writes
 * size as a quoted string. Serialize parses with LitJson and replaces every entry.
 */
using System.Collections.Generic;
using LitJson;

public class AssetsBundleManifest
{
    public Dictionary<string, BundleInfo> ResHashValues = new Dictionary<string, BundleInfo>();

    public string ToJson()
    {
        string json = @"[";
        if (ResHashValues.Count > 0)
        {
            foreach (var item in ResHashValues)
            {
                // file name
                json += "{\"path\":\"" + item.Key + "\",";

                // file size
                json += "\"size\":\"" + item.Value.size + "\",";

                // file hash value
                json += "\"hash\":\"" + item.Value.hash + "\"},";
            }
            // Drops the comma after the last object; with no entries this step is skipped, so the
            // result is "[]".
            json = json.Remove(json.Length - 1);
        }

        json += "]";
        return json;
    }

    public void Serialize(string json)
    {
        ResHashValues.Clear();

        JsonData data = JsonMapper.ToObject(json);
        for (int i = 0; i < data.Count; ++i)
        {
            // Add throws on a repeated path, and long.Parse throws if size is not numeric.
            ResHashValues.Add(
                data[i]["path"].ToString(), 
                new BundleInfo(data[i]["hash"].ToString(), long.Parse(data[i]["size"].ToString())));
        }
    }

    public class BundleInfo
    {
        public string hash;
        public long size;

        public BundleInfo(string _hash, long _size)
        {
            hash = _hash;
            size = _size;
        }
    }
}
