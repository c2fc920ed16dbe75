using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace 文字转语音.Common
{
    /// <summary>
    /// 数据模型的 基类
    /// 用来 数据绑定
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// INotifyPropertyChanged接口内部实现
        /// 注意：调用string构造函数、参数为空，则整个对象更改
        /// PropertyChanged(this,new PropertyChangedEventArgs(string.Empty));
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// property名称发生变化，调用自身PropertyChanged方法
        /// </summary>
        /// <param name="propName"></param>
        public void onPropertyChanged([CallerMemberName] string propName = "")
        {
            //如果PropertyChanged=null 则不执行？ :执行
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
