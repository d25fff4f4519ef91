/*
 * Abstract serializable base whose subclasses must expose their user item id.
 */
using System;

namespace data
{
    [Serializable()]
    public abstract class GlobalData
    {
        public abstract string GetUserItemId();
    }
}
