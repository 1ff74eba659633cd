// Stands in for the phone's Silverlight runtime (System.Windows.Data): a binding of a dependency
// property to a property of a plain object.
namespace System.Windows.Data
{
	public class Binding
	{
		public Binding(string path) { Path = path; }

		public string Path { get; set; }
		public object Source { get; set; }
	}

	public class BindingExpression : Expression
	{
		readonly FrameworkElement m_target;
		readonly DependencyProperty m_property;
		readonly Binding m_binding;

		internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
		{
			m_target = target;
			m_property = property;
			m_binding = binding;
		}

		// Writes the target's value to the source.
		public void UpdateSource()
		{
			m_binding.Source.GetType().GetProperty(m_binding.Path).SetValue(m_binding.Source, m_target.GetValue(m_property));
		}
	}
}
