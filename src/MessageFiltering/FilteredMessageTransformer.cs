/*
 * Base for message transformers: ApplyInbound and ApplyOutbound return the message untouched when
 * the transformer is disabled or when the current filter mode excludes the message's type, and
 * only otherwise hand it to the subclass's TransformInbound or TransformOutbound. Both directions
 * share the enabled flag, the mode and the two lists, and the setters can change these at any
 * time.
 */
using System.Collections.Generic;

namespace MessageFiltering
{
    /// <summary>
    /// 抽象类简化一下
    /// </summary>
    abstract class FilteredMessageTransformer : MessageTransforms.IMessageFilter
    {
        #region 内部变量
        private bool enabled = true;//只有打开转换器后，才转换；关闭后，所有消息直达本地。
        private IList<int> allowList = new List<int>();//白名单。仅在AllowListed模式下起作用。
        private IList<int> blockList = new List<int>();//黑名单。仅在BlockListed模式下起作用。

        /// <summary>
        /// Selects which of the two lists ShouldTransform consults; only one list is used at a
        /// time.
        /// </summary>
        public enum FilterMode
        {
            PassAll = 0,
            AllowListed = 1,
            BlockListed = 2
        }

        private FilterMode mode = FilterMode.PassAll;
        #endregion

        #region 抽象方法
        protected abstract Messages.Message TransformInbound(Messages.Message message);
        protected abstract Messages.Message TransformOutbound(Messages.Message message);
        #endregion

        #region 黑白名单处理
        /// <summary>
        /// Decides by the message type alone; in AllowListed mode with allow list {3, 7}, type 5
        /// returns false and type 7 returns true.
        /// </summary>
        private bool ShouldTransform(int messageType)
        {
            if (this.mode == FilterMode.PassAll)
            {
                return true;
            }
            else if (this.mode == FilterMode.AllowListed)
            {
                foreach (int i in this.allowList)
                {
                    if (i == messageType)
                    {
                        return true;
                    }
                }
                // An empty allow list therefore leaves every message untransformed.
                return false;
            }

            // Any mode other than PassAll and AllowListed reaches here, so the block list applies
            // and an empty block list transforms everything.
            foreach (int i in this.blockList)
            {
                if (i == messageType)
                {
                    return false;
                }
            }
            return true;

        } 
        #endregion
        
        #region IMessageFilter 接口方法
        /// <summary>
        /// 向内部转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public Messages.Message ApplyInbound(Messages.Message message)
        {
            if (!this.enabled)
            {
                return message;
            }

            // The type is read from message.Header only after the enabled check, so a disabled
            // transformer never touches the header.
            if (!this.ShouldTransform(message.Header.MessageType))
            {
                return message;
            }

            return this.TransformInbound(message);
        }
        /// <summary>
        /// 向外部转换
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public Messages.Message ApplyOutbound(Messages.Message message)
        {
            if (!this.enabled)
            {
                return message;
            }

            if (!this.ShouldTransform(message.Header.MessageType))
            {
                return message;
            }

            return this.TransformOutbound(message);
        } 
        #endregion

        #region Public Method
        public bool IsEnabled()
        {
            return this.enabled;
        }
        public void SetEnabled(bool flag)
        {
            this.enabled = flag ;
        }
        /// <summary>
        /// The given list object is kept as is, so later changes the caller makes to it alter
        /// filtering; null becomes an empty list, which in AllowListed mode stops all
        /// transformation.
        /// </summary>
        public void SetAllowList(IList<int> list)
        {
            this.allowList = list == null ? new List<int>() : list;
        }
        public FilterMode GetMode()
        {
            return this.mode;
        }
        public void SetMode(FilterMode mode)
        {
            this.mode = mode ;
        }

        public void SetBlockList(IList<int> list)
        {
            this.blockList = list == null ? new List<int>() : list;
        }
        #endregion
        
    }
}
