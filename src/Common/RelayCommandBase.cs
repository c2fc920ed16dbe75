using System;
using System.Windows.Input;

namespace 文字转语音.Common
{
    /// <summary>
    /// 对ICommand接口中的函数进行实现
    /// </summary>
    public class RelayCommandBase : ICommand
    {

        /// <summary>
        /// 命令执行的操作能不能执行的条件
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            //方法为空的话，则为false
            return DoCanExcute?.Invoke(parameter) ?? false;
        }
        /// <summary>
        /// 执行的操作
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            //为空就不是执行，不为空就执行
            DoExcute?.Invoke(parameter);
        }

        /// <summary>
        /// If DoCanExcute is unset, CanExecute returns false, but a direct Execute call still runs
        /// DoExcute. Assign both before binding.
        /// </summary>
        public Action<object> DoExcute { set; get; }
        public Func<object, bool> DoCanExcute { set; get; }

        /// <summary>
        /// 命令是否可以执行的事件；若为false，命令执行的操作会被禁用；若为true，会被启用
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }
}
