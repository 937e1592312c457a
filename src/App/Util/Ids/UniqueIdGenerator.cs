/*
 * Appends a shared, increasing counter to a string. Interlocked.Increment gives concurrent callers
 * distinct numbers, so "a" becomes "a-1" and then "a-2".
 */
using System;
using System.Threading;



namespace App.Util.Ids
{
    static class UniqueIdGenerator
    {
        static Random m_random = new Random();
        static int m_num = 0;
        public static string AppendUniqueSuffix(string str)
        {
            int num = Interlocked.Increment(ref m_num);
            return str + "-" + num.ToString();
        }

    }


}
