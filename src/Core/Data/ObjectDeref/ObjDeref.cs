/*
 * Indexes loaded entities by ID under their concrete type and every base class that implements
 * IRootEntity. It then walks object graphs by reflection, pointing each EntityRef at the indexed
 * entity and stamping it with DataVersion. All lists must be read with ReadList before DerefAll or
 * Deref, so references across lists can resolve. Traversal only follows members whose type, or
 * generic collection element type, implements IEntityContainer. Broken references are either kept,
 * cleared, or dropped from collections, depending on removeBrokenRefs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using Core.Data.Entities;
using System.Collections;

namespace Core.Data.ObjectDeref {
	public class ObjDeref {

		/// <summary>
		/// The index maps type to ID to entity. A repeated ID under the same type overwrites the
		/// earlier entity.
		/// </summary>
		private Dictionary<Type, Dictionary<string, IRootEntity>> Data { get; set; }
		private IList<IEnumerable> LoadedLists {get;set;}
		private int DataVersion { get; set; }


		private void ReadObj(IRootEntity obj) {
			var type = obj.GetType();
			if(!Data.ContainsKey(type))
				Data[type] = new Dictionary<string, IRootEntity>();
			Data[type][obj.entityId] = obj;

			// For example, an entity of a Sword class deriving from Weapon, which derives from
			// RootEntity, is stored under Sword, Weapon and RootEntity. The loop stops at object,
			// so a lookup by any of those base types finds the entity.
			Type baseType = type.BaseType;
			while(baseType != null && typeof(IRootEntity).IsAssignableFrom(baseType)) {
				if(!Data.ContainsKey(baseType))
					Data[baseType] = new Dictionary<string, IRootEntity>();
				Data[baseType][obj.entityId] = obj;
				baseType = baseType.BaseType;
			}
		}

		public void ReadList(System.Collections.IEnumerable objects) {
			// The list is kept so DerefAll can revisit the same objects after every list has been
			// indexed.
			LoadedLists.Add(objects);
			foreach(var obj in objects) {
				// Items must implement IRootEntity. Otherwise the cast yields null and ReadObj
				// throws.
				ReadObj(obj as IRootEntity);
			}
		}

		public void ReadList<T>(IEnumerable<T> objects) where T : IRootEntity {
			LoadedLists.Add(objects);
			foreach(var obj in objects) {
				ReadObj(obj);
			}
		}

		public void Deref(object o, bool removeBrokenRefs) {
			DoDeref(o, removeBrokenRefs);
		}

		public void DerefAll(bool removeBrokenRefs) {
			foreach(var list in LoadedLists) {
				DoDeref(list, removeBrokenRefs);
			}
		}

		private void DoDeref(System.Collections.IEnumerable objects, bool removeBrokenRefs) {
			foreach(var o in objects) {
				DoDeref(o, removeBrokenRefs);
			}
		}

		private object GetValue(MemberInfo memberInfo, object source) {
			if(memberInfo is PropertyInfo) {
				return (memberInfo as PropertyInfo).GetValue(source, null);
			}
			if(memberInfo is FieldInfo) {
				return (memberInfo as FieldInfo).GetValue(source);
			}
			throw new NotSupportedException();
		}

		private void SetValue(MemberInfo memberInfo, object source, object value) {
			// Arrays are turned into a List of their element type, so members typed as List<T> can
			// accept them. For example, a 2-item Foo[] becomes a List<Foo> with 2 items.
			if(value.GetType().IsArray) {
				var listType = typeof(List<>).MakeGenericType(value.GetType().GetElementType());
				var ctor = listType.GetConstructor(new Type[] { value.GetType() });
				value = ctor.Invoke(new object[] { value });
			}
			if(memberInfo is PropertyInfo) {
				(memberInfo as PropertyInfo).SetValue(source, value, null);
			} else if(memberInfo is FieldInfo) {
				(memberInfo as FieldInfo).SetValue(source, value);
			} else {
				throw new NotSupportedException();
			}
		}

		private Type GetType(MemberInfo memberInfo) {
			if(memberInfo is PropertyInfo) {
				return (memberInfo as PropertyInfo).PropertyType;
			}
			if(memberInfo is FieldInfo) {
				return (memberInfo as FieldInfo).FieldType;
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns null when the ID is null, the type has no index, or the ID is absent.
		/// </summary>
		private IRootEntity GetData(Type objType, string entityId) {

			if(entityId != null) {
				if(!Data.ContainsKey(objType)) {
					return null;
				} else if(!Data[objType].ContainsKey(entityId)) {
					return null;
				} else {
					return Data[objType][entityId];
				}

			} else {
				return null;
			}
		}

		private void DoDeref(object o, bool removeBrokenRefs) {
			IEnumerable<MemberInfo> members;
			try {
				members = o.GetType().GetMembers().
					Where(m => (m is PropertyInfo || m is FieldInfo));
			} catch(System.Exception e) {
				throw e;
			}
			
			foreach(var mi in members) {
				if(mi is PropertyInfo) {
					var pi = mi as PropertyInfo;
					var m = pi.GetGetMethod();
					// A property counts as static according to its getter, or its setter when it
					// has no getter.
					m = m != null ? m : pi.GetSetMethod();
					if(m != null && m.IsStatic) {
						continue;
					}
				}

				if(mi is FieldInfo) {
					var fi = mi as FieldInfo;
					if(fi.IsStatic) {
						continue;
					}
				}

				var type = GetType(mi);

				var subvalue = GetValue(mi, o);

				var isCollection = false;
				// For generic collections, type now holds the first generic argument. Arrays and
				// non-generic collections are not generic, so they are handled as plain values.
				if(typeof(System.Collections.ICollection).IsAssignableFrom(type) && type.IsGenericType) {
					type = type.GetGenericArguments()[0];
					isCollection = true;
				}
				bool isNull = subvalue == null;

				if(isNull) {
					if(isCollection && GetType(mi).IsAssignableFrom(typeof(List<>).MakeGenericType(type))) {
						// A null generic collection that can hold a List of its element type becomes
						// an empty one, so later enumeration of the member does not meet null.
						SetValue(mi, o, Array.CreateInstance(type, 0));
					}
					continue;
				}

				// Members whose (element) type is not an entity container are not followed.
				if(!typeof(IEntityContainer).IsAssignableFrom(type)) {
					continue;
				}
				
				if(!isCollection) {
					if(typeof(IEntityRef).IsAssignableFrom(type)) {
						var subvalue_entity = subvalue as IEntityRef;
						subvalue_entity.ReadEntityId();
						// A single reference with an empty ID is left untouched.
						if(!string.IsNullOrEmpty(subvalue_entity.entityId)) {
							var data = GetData(subvalue_entity.entityType, subvalue_entity.entityId);
							if(data != null)
								subvalue_entity.SetEntity(data, DataVersion);
							else {
								// If the reference is not removed, it keeps its ID and whatever
								// entity it had cached before.
								if(removeBrokenRefs) {
									subvalue_entity.Clear();
								}
							}
						}
					} else {
						DoDeref(subvalue, removeBrokenRefs);
					}
				} else {
					var items = subvalue as System.Collections.IEnumerable;
					if(typeof(IEntityRef).IsAssignableFrom(type)) {
						// The collection is rebuilt. Unlike the single-reference branch, an empty
						// or null ID also counts as broken here. For example, with 3 references,
						// one of them missing, and removeBrokenRefs true, the member ends up
						// holding 2.
						var newSubValue = new System.Collections.ArrayList();
						foreach(var item in items) {
							var subvalue_entity = item as IEntityRef;
							subvalue_entity.ReadEntityId();
							var data = GetData(subvalue_entity.entityType, subvalue_entity.entityId);
							if(data != null) {
								subvalue_entity.SetEntity(data, DataVersion);
								newSubValue.Add(subvalue_entity);
                            } else {
							    if(removeBrokenRefs) {
								    continue;
                                } else {
							        newSubValue.Add(subvalue_entity);
                                }
							}
						}
						// ToArray(type) gives a typed array, and SetValue turns it into a List of
						// that type, so the member must accept one.
						SetValue(mi, o, newSubValue.ToArray(type));
					} else {
						foreach(var item in items) {
							DoDeref(item, removeBrokenRefs);
						}
					}
				}
			}
		}

		/// <summary>
		/// dataVersion is stamped into each resolved reference. EntityRef compares it with the live
		/// data set version to decide when to look the entity up again.
		/// </summary>
		public ObjDeref(int dataVersion) {
			DataVersion = dataVersion;
			Data = new Dictionary<Type, Dictionary<string, IRootEntity>>();
			LoadedLists = new List<System.Collections.IEnumerable>();
		}
	}
}
