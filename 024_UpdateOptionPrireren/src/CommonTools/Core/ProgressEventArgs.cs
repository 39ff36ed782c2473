namespace UpdateOptionPrireren.CommonTools.Core
{
	/// <summary>
	/// Event arguments used to indicate progress has been made scanning a file or directory.
	/// </summary>
	public class ProgressEventArgs
	{
		#region Constructors
		/// <summary>
		/// Initialise a new instance of <see cref="ProgressEventArgs"/>.
		/// </summary>
		/// <param name="name">The file or directory name.</param>
		/// <param name="processed">The total number of bytes processed to date.</param>
		/// <param name="target">The number of bytes which were expected to have been processed.</param>
		public ProgressEventArgs(string name, long processed, long target)
		{
			// Values are stored as given; nothing checks processed against target, so target may
			// be zero or less than processed.
			name_ = name;
			processed_ = processed;
			target_ = target;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// The name associated with this event.
		/// </summary>
		public string Name 
		{ 
			get { return name_; }
		}
		
		/// <summary>
		/// Get the number of bytes which have been processed to date.
		/// </summary>
		public long Processed
		{
			get { return processed_; }
		}
		
		/// <summary>
		/// Get the number of bytes which were expected to be processed.
		/// </summary>
		public long Target
		{
			get { return target_; }
		}
		#endregion
		
		#region Instance Fields
		readonly long processed_;
		readonly long target_;
		readonly string name_;
		#endregion
	}
} /* namespace UpdateOptionPrireren.CommonTools.Core */
