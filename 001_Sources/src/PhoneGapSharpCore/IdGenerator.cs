/*
 * Returns serial ids as decimal strings under a lock: "1", "2" and so on. When the counter reaches
 * Int32.MaxValue it returns "0" and counting restarts.
 */
using System;

namespace PhoneGapSharpCore
{
    public class IdGenerator
    {
        private int _id = 0;
        private object _idLocker = new object();

        public string CreateSerialId()
        {
            lock(_idLocker)
            {
                _id++;
                if (_id == Int32.MaxValue)
                    _id = 0;
                return _id.ToString();
            }
        }
    }
}
