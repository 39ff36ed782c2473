/*
 * AutoMapper converter that expands one FirstMessageTypeTipDto into TMessageTypeTip rows. It makes
 * one row per non-null liuid id and one per non-null component id. Every row copies the DTO's
 * MessageTypeId and Priority, and each row sets only one of LiuidId or ComponentId.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalia.MsgFinder.Common.Model.DTOs;
using Welvalia.MsgFinder.Common.Model.Entities;

namespace Welvalia.MsgFinder.Common.Model
{
    public class FirstMessageTypeTipConverter : ITypeConverter<FirstMessageTypeTipDto, IEnumerable<TMessageTypeTip>>
    {
        public IEnumerable<TMessageTypeTip> Convert(FirstMessageTypeTipDto source, IEnumerable<TMessageTypeTip> destination, ResolutionContext context)
        {
            List<TMessageTypeTip> mappedTip = new List<TMessageTypeTip>();

            // A null list is skipped and null entries are filtered out. For example, LiuidIds {3,
            // null} and ComponentIds {7} give two rows: LiuidId 3, then ComponentId 7.
            if (source.LiuidIds != null)
            {
                var mappedTipsFromLiuids =
                    source.LiuidIds.Where(a => a.HasValue).Select(liuidId =>
                    new TMessageTypeTip()
                    {
                        MessageTypeId = source.MessageTypeId,
                        LiuidId = liuidId,
                        Priority = source.Priority
                    });

                // AddRange enumerates the lazy query, so the rows are created here.
                mappedTip.AddRange(mappedTipsFromLiuids);
            }

            if (source.ComponentIds != null)
            {
                var mappedTipsFromComponents =
                    source.ComponentIds.Where(a => a.HasValue).Select(componentId =>
                    new TMessageTypeTip()
                    {
                        MessageTypeId = source.MessageTypeId,
                        ComponentId = componentId,
                        Priority = source.Priority
                    });

                mappedTip.AddRange(mappedTipsFromComponents);
            }

            // Liuid rows always come before component rows. If both lists are null, the result is
            // an empty list rather than null.
            return mappedTip;
        }
    }
}
