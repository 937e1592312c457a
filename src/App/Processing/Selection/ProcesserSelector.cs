/*
 * Picks the processor for a message type. The first processor in list order whose CanProcess
 * accepts the type wins, and the result is cached in a SortedArray keyed by type. Later lookups
 * for that type skip the scan. A type no processor accepts returns null and is not cached.
 */
using System.Collections.Concurrent;
using ESBasic.Collections;
using System.Collections.Generic;

namespace App.Processing.Selection
{
    sealed class ProcesserSelector : IMessageProcessorFactory
    {
       
       

        public ProcesserSelector()
        {
           
        }

        public ProcesserSelector(IMessageProcessor singleProcesser)
        {
           
            m_processers = new List<IMessageProcessor>();
            m_processers.Add(singleProcesser);
        }

        public ProcesserSelector(IEnumerable<IMessageProcessor> processers)
        {
            m_processers = new List<IMessageProcessor>(processers);
        }

        /// <summary>
        /// Only the list reference is replaced. The cache is not cleared, so types already cached
        /// keep their earlier processor.
        /// </summary>
        public void SetProcessers(IList<IMessageProcessor> processers)
        {
            m_processers = processers;
        }
       
       
        public IMessageProcessor FindProcesser(int messageType)
        {
            if (m_processerCache.ContainsKey(messageType))
            {
                return m_processerCache[messageType];
            }

            IMessageProcessor rightProcesser = null;
            // Order decides ties: if two processors accept type 5, the earlier one in the list is
            // chosen.
            foreach (IMessageProcessor processer in m_processers)
            {
                if (processer.CanProcess(messageType))
                {
                    rightProcesser = processer;
                    break;
                }
            }
            if (rightProcesser != null)
            {
                lock (m_lockerOfIndex)
                {
                    // The second check under the lock covers another thread adding the same type
                    // after the first check, so each type is added only once.
                    if (!m_processerCache.ContainsKey(messageType))
                    {
                        m_processerCache.Add(messageType, rightProcesser);
                    }
                }

            }

            // A null result is not stored, so the next call for that type scans the list again.
            return rightProcesser;
        }
       
        SortedArray<int, IMessageProcessor> m_processerCache = new SortedArray<int, IMessageProcessor>();
        object m_lockerOfIndex = new object();

        IList<IMessageProcessor> m_processers=new List<IMessageProcessor>();        
    }
}
