/*
 * Contract for nodes whose state is written to and read back from a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace lanraro.scripts.logic
{
    public interface IPersist
    {
        Dictionary<string, object> Save();
        void Load(Dictionary<string, object> dictionary);
    }
}
