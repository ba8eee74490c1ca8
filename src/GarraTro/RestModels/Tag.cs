/*
 * Tag in a parent-child tree via ParentId and IsParent, with resource count, server and local
 * modification times, soft delete and a local change flag; ToString returns Title.
 */
using System;

namespace GarraTro.RestModels
{
    public class Tag
    {
        [SQLite.PrimaryKey]
        public int TagId { get; set; }
        public int ParentId { get; set; }
        public string Title { get; set; }
        public bool IsParent { get; set; }
        public int NumResources { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModifiedServer { get; set; }
        public DateTime DateModifiedLocal { get; set; }
        public bool Deleted { get; set; }
        public bool ModifiedSinceLastSync { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
