/*
 * Tags a method with an event name, which reflection can read through EventName. AttributeUsage
 * limits the attribute to methods.
 */
using System;

namespace Norvevik.Data
{
    /// <summary>
    /// システムイベント属性を表します。メインフォームのメソッドに使用します。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class NorvevikSystemEventAttribute:Attribute
    {
        /// <summary>
        /// イベント名を返します。
        /// </summary>
        private string m_eventName;
        public string EventName
        {
            get { return m_eventName; }
        }

        public NorvevikSystemEventAttribute(string eventName)
        {
            m_eventName = eventName;
        }
    }
}
