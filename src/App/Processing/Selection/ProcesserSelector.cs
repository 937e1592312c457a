using System.Collections.Concurrent;
using ESBasic.Collections;
using System.Collections.Generic;

namespace App.Processing.Selection
{
    /// <summary>
    /// Chooses the first processor, in list order, whose CanProcess accepts a message type, and
    /// caches that choice per type.
    /// </summary>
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
        /// Replacing the list does not clear the cache, so types looked up earlier keep their old
        /// processor.
        /// </summary>
        public void SetProcessers(IList<IMessageProcessor> processers)
        {
            m_processers = processers;
        }
       
       
        public IMessageProcessor FindProcesser(int num)
        {
            // This cache lookup runs outside the lock.
            if (m_DicOfferToProcess.ContainsKey(num))
            {
                return m_DicOfferToProcess[num];
            }

            // When no processor matches, null is returned and nothing is cached, so the same type
            // is scanned again on the next call.
            IMessageProcessor rightRule = null;
            foreach (IMessageProcessor rule in m_processers)
            {
                if (rule.CanProcess(num))
                {
                    rightRule = rule;
                    break;
                }
            }
            if (rightRule != null)
            {
                lock (m_lockerOfIndex)
                {
                    // Two threads can scan the list at the same time; this second check keeps the
                    // first one's result, so Add never sees a duplicate key.
                    if (!m_DicOfferToProcess.ContainsKey(num))
                    {
                        m_DicOfferToProcess.Add(num, rightRule);
                    }
                }

            }

            return rightRule;
        }
       
        SortedArray<int, IMessageProcessor> m_DicOfferToProcess = new SortedArray<int, IMessageProcessor>();
        object m_lockerOfIndex = new object();

        IList<IMessageProcessor> m_processers=new List<IMessageProcessor>();        
    }
}
