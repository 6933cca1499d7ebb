/*
 * Adapts plain delegates to WPF's ICommand so view models can bind controls to methods. Execute
 * forwards the parameter to the required action, and CanExecute returns true when no predicate was
 * given. CanExecuteChanged hooks CommandManager.RequerySuggested, so WPF re-queries CanExecute on
 * its own input events rather than on explicit raises.
 */
using System;
using System.Windows.Input;

namespace NorleDex.Common
{
    public class DelegateCommand : ICommand
    {

        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;

        //调用命令的时候需要传递的参数在Action中
        //判断命令是否能够执行
        //Execute 执行命令
        //把方法当参数传递，具体的执行逻辑写到方法（实参）中
        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {

        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public void Execute(object parameter)
        {
            _execute(parameter); //不管外界执行的是哪个按钮，都通知到这里来了
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add
            { CommandManager.RequerySuggested += value; }
            remove
            { CommandManager.RequerySuggested -= value; }
        }
    }
}
