/*
 * Three facts run the data-access classes on connections from Database.Open, each closed in
 * finally: an inserted group read back by id with its int id and non-ASCII description intact and
 * a project's IsTemplate value typed as bool, two consecutive sequence ids, and a group insert
 * undone by a rollback.
 */
using System;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>The Framework's DbProvider against the SQL Server stand-in, as the web application joins it.</summary>
    public class DataLayerTests
    {
        [Fact]
        public void InsertedRowsReadBackWithTheirDeclaredTypes()
        {
            var db = Database.Open();
            try
            {
                var groups = new GroupAccess(db);
                // The Guid suffix, 32 hex digits in the N format, keeps the group name new on
                // every run against the same database.
                int id = groups.Insert("Testers " + Guid.NewGuid().ToString("N"), "can be ÄÖÜ");
                var row = groups.SelectByGroupId(id).GetRow(0);
                Assert.Equal(id, row.GetInt32(GroupAccess.GroupId));
                Assert.Equal("can be ÄÖÜ", row.GetString(GroupAccess.Description));
                // Relies on a project or template with id 1 already being present.
                var project = new ProjectOrTemplateAccess(db).SelectByProjectOrTemplateId(1).GetRow(0);
                Assert.IsType<bool>(project.GetValue(ProjectOrTemplateAccess.IsTemplate));
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void SequenceHandsOutConsecutiveIds()
        {
            var db = Database.Open();
            try
            {
                int first = SequenceAccess.GetNextId(ProjectOrTemplateAccess.GetTableName(), db);
                // Holds only while nothing else takes an id for that table between the two calls.
                Assert.Equal(first + 1, SequenceAccess.GetNextId(ProjectOrTemplateAccess.GetTableName(), db));
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void RolledBackInsertLeavesNothing()
        {
            var db = Database.Open();
            try
            {
                string name = "Rolled back " + Guid.NewGuid().ToString("N");
                var groups = new GroupAccess(db);
                db.BeginTransaction();
                groups.Insert(name, "");
                db.RollbackTransaction();
                Assert.Equal(0, groups.SelectByName(name).GetRows().Count);
            }
            finally { db.CloseConnection(); }
        }
    }
}
