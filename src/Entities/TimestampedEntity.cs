/*
 * Holds an id, row version and last-modified time; the timestamp constructor sets Id to empty,
 * while the parameterless one leaves it null.
 */
using System;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Entities
{
    public class TimestampedEntity : ITimestampedEntity
    {
        public TimestampedEntity()
        {
        }

        public TimestampedEntity(DateTimeOffset lastModified)
        {
            Id = string.Empty;
            LastModified = lastModified;
        }

        public string Id { get; set; }
        public string RowVersion { get; set; }
        public DateTimeOffset LastModified { get; set; }

        /// <summary>
        /// MemberwiseClone gives a shallow copy holding the same field values.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

}
