// Stand-in for the maker's DAL.Infrastructure library, which no registry serves: only the members
// that the auth library calls, with InMemoryRepository as a working in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DAL.Infrastructure
{
    public interface ISimpleEntity
    {
        Guid Identifier { get; set; }
    }

    public class BaseEntity : ISimpleEntity
    {
        public Guid Identifier { get; set; }
    }

    public interface IRepository
    {
        IQueryable<T> All<T>() where T : class, ISimpleEntity;

        IQueryable<T> Where<T>() where T : class, ISimpleEntity;

        IQueryable<T> Where<T>(Expression<Func<T, bool>> predicate) where T : class, ISimpleEntity;

        T GetById<T>(Guid identifier) where T : class, ISimpleEntity;

        void Save<T>(T entity) where T : class, ISimpleEntity;

        void Delete<T>(Expression<Func<T, bool>> predicate) where T : class, ISimpleEntity;

        void DeleteAll<T>() where T : class, ISimpleEntity;
    }

    /// <summary>
    /// Keeps the entities in memory by Identifier. A predicate that meets a null does not match,
    /// as in a database, instead of throwing.
    /// </summary>
    public class InMemoryRepository : IRepository
    {
        private readonly Dictionary<Guid, ISimpleEntity> _entities = new Dictionary<Guid, ISimpleEntity>();

        public IQueryable<T> All<T>() where T : class, ISimpleEntity
        {
            return _entities.Values.OfType<T>().ToList().AsQueryable();
        }

        public IQueryable<T> Where<T>() where T : class, ISimpleEntity
        {
            return All<T>();
        }

        public IQueryable<T> Where<T>(Expression<Func<T, bool>> predicate) where T : class, ISimpleEntity
        {
            var match = predicate.Compile();
            return _entities.Values.OfType<T>().Where(entity => Matches(match, entity)).ToList().AsQueryable();
        }

        public T GetById<T>(Guid identifier) where T : class, ISimpleEntity
        {
            return _entities.TryGetValue(identifier, out var entity) ? entity as T : null;
        }

        public void Save<T>(T entity) where T : class, ISimpleEntity
        {
            if (entity.Identifier == Guid.Empty)
                entity.Identifier = Guid.NewGuid();
            _entities[entity.Identifier] = entity;
        }

        public void Delete<T>(Expression<Func<T, bool>> predicate) where T : class, ISimpleEntity
        {
            foreach (var entity in Where(predicate))
                _entities.Remove(entity.Identifier);
        }

        public void DeleteAll<T>() where T : class, ISimpleEntity
        {
            foreach (var entity in All<T>())
                _entities.Remove(entity.Identifier);
        }

        private static bool Matches<T>(Func<T, bool> match, T entity)
        {
            try
            {
                return match(entity);
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }
    }
}
