-- The example's logic-thread Lua: answers each message from the main Lua.
local rapidjson = require 'rapidjson'

function onMainLuaMessage(data)
    print("logicthread " .. data)
    CS.LCC.CallMainLua(rapidjson.encode({ answer = data }))
end
