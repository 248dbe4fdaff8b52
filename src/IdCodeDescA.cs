namespace RaldaNo
{
    /// <summary>
    /// IIdCode interface implementation.
    /// </summary>
    public abstract class IdCodeDescA : IIdCode
    {
        /// <summary>
        /// Gets or sets id
        /// </summary>
        public virtual long? Id { get; set; }

        /// <summary>
        /// Gets or sets code
        /// </summary>
        public virtual string Code { get; set; }

        /// <summary>
        /// Gets or sets description
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// With no code this is just the description; e.g. Code "A1", Description "Main" gives "A1
        /// - Main".
        /// </summary>
        public virtual string CodeAndDescription { get { return (!string.IsNullOrEmpty(this.Code) ? this.Code + " - " + this.Description : this.Description); } }
    }
}
